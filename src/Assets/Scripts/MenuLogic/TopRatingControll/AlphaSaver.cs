/*
 * Stores an alpha and applies it to every tk2d sprite and text mesh under an object, inactive ones
 * included. ChangeAlpha sets the value on this object, and the Saver methods reapply the stored
 * value to personal or squad.
 */
using UnityEngine;

public class AlphaSaver : MonoBehaviour
{
	public GameObject personal;
	public GameObject squad;

	private float alpha = 1f;

	public void ChangeAlpha(float value)
	{
		alpha = value;
		SetAlpha(gameObject);
	}

	// the rating just filled in gets the saved alpha
	public void SaverPersonal()
	{
		SetAlpha(personal);
	}

	public void SaverSquad()
	{
		SetAlpha(squad);
	}

	void SetAlpha(GameObject go)
	{
		foreach(tk2dBaseSprite sprite in go.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			// Color is a struct, so it is copied, edited and assigned back.
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}
		foreach(tk2dTextMesh mesh in go.GetComponentsInChildren<tk2dTextMesh>(true))
		{
			Color c = mesh.color;
			c.a = alpha;
			mesh.color = c;
		}
	}
}
