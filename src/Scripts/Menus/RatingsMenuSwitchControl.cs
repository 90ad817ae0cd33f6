/*
 * Two arrow buttons drive a MenuRating on the parent object. Pressing a button turns on the
 * PreviewMenuFill renderer of element 0 (left) or element 2 (right), and releasing it calls Move
 * and plays a swipe sound. Off and On hide or show the buttons, and On fades their alpha to 1
 * while sliding them back to recorded start positions over fadeTime. The start positions are
 * recorded on the first press, or by Off if it runs before any press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RatingsMenuSwitchControl : MonoBehaviour {
	
	public tk2dUIItem leftBtn;
	public tk2dUIItem rightBtn;	
	public float fadeTime;
		
	private MenuRating previewMenuElements;
	private tk2dSprite leftSprite;
	private tk2dSprite rightSprite;	
	
	List<GameObject> elements;
	
	/// <summary>
	/// Set only by a button press. It guards the one-time capture of start positions and lets
	/// SetBtnsInvisible act.
	/// </summary>
	bool Init;
	
	Vector3[] startPositions = new Vector3[2];
	/// <summary>
	/// SmoothDamp velocities carried between frames, with index 0 for the left button and 1 for the
	/// right.
	/// </summary>
	float[] velo = new float[2];
	Vector3[] veloV3 = new Vector3[2];
	/// <summary>
	/// Off clears this so a running Showing coroutine stops at its next frame.
	/// </summary>
	bool allowPlay = true;
	
	void Start () {		
		previewMenuElements = transform.parent.GetComponent<MenuRating>();
		leftBtn.OnDown += OnLeftBtnDown;
		rightBtn.OnDown += OnRightBtnDown;
		leftBtn.OnUp += OnLeftBtnUp;
		rightBtn.OnUp += OnRightBtnUp;
		leftSprite = leftBtn.GetComponentInChildren<tk2dSprite>();
		rightSprite = rightBtn.GetComponentInChildren<tk2dSprite>();		
	}
	
	void OnLeftBtnDown () {
		
		elements = previewMenuElements.GetElements();
		elements[0].GetComponentInChildren<PreviewMenuFill>().renderer.enabled = true;
		if (!Init) {
			startPositions[0] = leftBtn.transform.localPosition;
			startPositions[1] = rightBtn.transform.localPosition;
			Init = true;
		}
	}
	
	void OnLeftBtnUp () {
		previewMenuElements.Move(true);
		Sounds.menu.PlaySound("swipe");
	}
	
	void OnRightBtnDown () {
		elements = previewMenuElements.GetElements();
		elements[2].GetComponentInChildren<PreviewMenuFill>().renderer.enabled = true;

		if(!Init)
		{
			startPositions[0] = leftBtn.transform.localPosition;
			startPositions[1] = rightBtn.transform.localPosition;
			Init = true;
		}
	}
	
	void OnRightBtnUp () {
		previewMenuElements.Move(false);
		Sounds.menu.PlaySound("swipe");
	}
	
	void SetBtnsInvisible () {
		if (Init) {
			leftSprite.color = new Color(leftSprite.color.r,  leftSprite.color.g,  leftSprite.color.b, 0);
			rightSprite.color = new Color(rightSprite.color.r,  rightSprite.color.g,  rightSprite.color.b, 0);
		}
	}
	public void Off()
	{
		allowPlay = false;
		SetBtnsInvisible();
		leftBtn.collider.enabled = false;
		rightBtn.collider.enabled = false;
		// Before any press, Off records the current positions without setting Init. After a press,
		// it snaps the buttons back to the recorded positions, so a half-finished slide leaves no
		// offset.
		if (!Init) {
			startPositions[0] = leftBtn.transform.localPosition;
			startPositions[1] = rightBtn.transform.localPosition;
		} else
		{
			leftBtn.transform.localPosition = startPositions[0];
			rightBtn.transform.localPosition = startPositions[1];
		}
	}
	
	public void On()
	{
		allowPlay = true;
		SetBtnsInvisible();
		leftBtn.collider.enabled = true;
		rightBtn.collider.enabled = true;
		StartCoroutine(Showing());
	}
	
	IEnumerator Showing () {
		Vector3 offset = new Vector3(15, 0, 0);
		leftBtn.transform.localPosition += offset;
		rightBtn.transform.localPosition -= offset;
		// Each SmoothDamp gets the time left, fadeTime - f, so the fade and slide aim to finish as
		// f reaches fadeTime. For example, with fadeTime 0.5, after 0.2 s the smoothing time is
		// 0.3.
		float f = 0;
		while (f < fadeTime) {
			if(allowPlay == false)
			{
				break;
			}
			leftSprite.color = new Color(leftSprite.color.r,  leftSprite.color.g,  leftSprite.color.b, Mathf.SmoothDamp(leftSprite.color.a, 1, ref velo[0], fadeTime - f));
			rightSprite.color = new Color(rightSprite.color.r,  rightSprite.color.g,  rightSprite.color.b, Mathf.SmoothDamp(rightSprite.color.a, 1, ref velo[1], fadeTime - f));		
			leftBtn.transform.localPosition = Vector3.SmoothDamp(leftBtn.transform.localPosition, startPositions[0], ref veloV3[0], fadeTime - f);
			rightBtn.transform.localPosition= Vector3.SmoothDamp(rightBtn.transform.localPosition, startPositions[1], ref veloV3[1], fadeTime - f); 
			yield return 0;
			f += Time.deltaTime;
		}
	}
}
