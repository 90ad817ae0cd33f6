/*
 * Shows one chat word as a bordered label; a click sends its id to the server and notifies the
 * Chat two parents up.
 */
using UnityEngine;

public class ChatWord : MonoBehaviour
{
	public int word_id;
	public tk2dTextMesh mesh;
	public tk2dSlicedSprite border;
	public tk2dSlicedSprite fill;
	public float width;

	void Start ()
	{
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}
	
	void OnClick ()
	{
		SocketServerLink.Instance.GameChat (word_id);
		transform.parent.parent.GetComponent<Chat>().OnSelectClick();
	}

	public void Setup(GameChat.Word word)
	{
		this.word_id = word.id;
		mesh.text = word.translation.ToUpper();
		mesh.maxChars = word.translation.Length;
		mesh.Commit();
	}

	void Update()
	{
		// Each frame, border and fill are resized to width plus 60, so changes to width show up.
		border.dimensions = new Vector2(width + 60, border.dimensions.y);
		fill.dimensions = new Vector2(width + 60, fill.dimensions.y);
	}
}
