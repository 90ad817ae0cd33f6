/*
 * Places this object beside a text mesh, offset left or right by the text's estimated width plus
 * offset. Start snaps it into place, and Update eases it there with SmoothDamp, with tempPos and
 * velo carrying state between frames.
 */
using UnityEngine;

public class GUITextPosCorrection : MonoBehaviour
{
	public tk2dTextMesh moneyText;
	public float offset;
	public float smoothTime;
	public bool inverted;
	public bool devideBy2;
	
	private Vector3 tempPos;
	private float velo;
	private float target;
	private float boundX;
	
	// Use this for initialization
	void Start()
	{
		tempPos = moneyText.transform.localPosition;
		RecalculatePosition(false);
	}
	
	// Update is called once per frame
	void Update()
	{
		RecalculatePosition(true);
	}
	
	private void RecalculatePosition(bool smooth)
	{
		// For example, a bounds width of 80 with devideBy2 set, offset 10 and the text at x 0
		// gives a target of -50, or 50 when inverted.
		boundX = moneyText.GetEstimatedMeshBoundsForString(moneyText.text).size.x;
		
		if(devideBy2)
			boundX /= 2;
		
		if(!inverted)
			target = moneyText.transform.localPosition.x - (boundX + offset);
		else 
			target = moneyText.transform.localPosition.x + (boundX + offset);
		
		if(!smooth)
		{
			tempPos.x = target;
		}
		else 
		{
			// The smooth time is smoothTime times deltaTime, so it shrinks at higher frame rates.
			tempPos.x = Mathf.SmoothDamp(tempPos.x, target, ref velo, smoothTime * Time.deltaTime);
		}
		
		transform.localPosition = new Vector3(tempPos.x, transform.localPosition.y, transform.localPosition.z);
	}
}
