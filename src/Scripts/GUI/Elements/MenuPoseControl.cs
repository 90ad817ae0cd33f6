/*
 * Makes the listed transforms follow this object: each frame, the change in this object's world
 * position since the last frame is added to every element.
 */
using UnityEngine;

public class MenuPoseControl : MonoBehaviour {
	public Transform[] elements;
	Vector3 oldPos;

	void Awake () {
		oldPos = transform.position;
	}

	// Update is called once per frame
	void Update () {
		if(transform.position != oldPos)
		{
			foreach(var el in elements)
			{
				el.position = new Vector3(
					el.position.x + transform.position.x - oldPos.x,
					el.position.y + transform.position.y - oldPos.y,
					el.position.z + transform.position.z - oldPos.z
				);
			}
		}
		oldPos = transform.position;
	}
}
