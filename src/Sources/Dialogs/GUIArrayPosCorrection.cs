/*
 * Sums the widths of all text meshes and places this object that sum plus an offset to the left of
 * the first mesh, or to the right when inverted. Start snaps to the target and Update eases toward
 * it with SmoothDamp.
 */
using UnityEngine;

public class GUIArrayPosCorrection : MonoBehaviour 
{

	public tk2dTextMesh[] textMeshes;
	
	public float offset;
	public float smoothTime;
	
	private Vector3 tempPos; 
	
	private float velo;
	private float target;
	private float summ;
	
	public bool inverted;
	
	// Use this for initialization
	void Start ()
	{
		// Needs at least one text mesh in the array.
		tempPos = textMeshes[0].transform.position;
		RecalculatePosition(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		RecalculatePosition(true);
	}
	
	private void RecalculatePosition(bool smooth)
	{
		foreach (var textMesh in textMeshes)
		{
			summ += textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x;
		}

		if (!inverted)
		{
			target = textMeshes[0].transform.position.x - (summ + offset);
		}
		else
		{
			// Example: first mesh at x 0, widths 2 and 3, offset 1 give a target of -6, or 6 when
			// inverted.
			target = textMeshes[0].transform.position.x + (summ + offset);
		}
		if (!smooth)
		{
			tempPos.x = target;
		}
		else
		{
			tempPos.x = Mathf.SmoothDamp(tempPos.x, target, ref velo, smoothTime * Time.deltaTime);
		}

		transform.position = new Vector3(tempPos.x, transform.position.y, transform.position.z);
		
		// summ adds up during the loop, so it must be cleared after each call or the width would
		// grow every frame.
		summ = 0.0f;
	}
}
