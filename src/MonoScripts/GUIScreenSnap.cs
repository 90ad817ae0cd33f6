/*
 * Each frame, pins the object to the left screen edge plus offset. For the other sides, the
 * position is left untouched.
 */
using UnityEngine;

public class GUIScreenSnap : MonoBehaviour
{
	public Sides side;
	public float offset;
	
	public enum Sides{left,top,right,down}
	
	void Update()
	{
		if(side == Sides.left)
			transform.localPosition = new Vector3(tk2dCamera.Instance.ScreenExtents.xMax * -1 + offset,transform.localPosition.y,transform.localPosition.z);
	}
	
}
