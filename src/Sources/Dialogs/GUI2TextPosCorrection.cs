/*
 * Keeps this object to the left of two text meshes. Each frame it measures the wider of the money
 * and crystal texts and places itself that width plus an offset left of the money text's x. Start
 * snaps to the target and Update eases toward it with SmoothDamp; y and z stay as they are.
 */
using UnityEngine;

public class GUI2TextPosCorrection : MonoBehaviour
{

	public tk2dTextMesh moneyText;
	public tk2dTextMesh criText;
	
	public float offset;
	public float smoothTime;
	
	private Vector3 tempPos; 
	
	private float velo;
	private float target;
	private float max;

	// Use this for initialization
	void Start ()
	{
		tempPos = moneyText.transform.position;
		RecalculatePosition(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		RecalculatePosition(true);
	}
	
	private void RecalculatePosition(bool smooth)
	{
		max = Mathf.Max(moneyText.GetEstimatedMeshBoundsForString(moneyText.text).size.x, 
			criText.GetEstimatedMeshBoundsForString(criText.text).size.x);
		
		// Example: money text at x 10, widest text 3 and offset 0.5 give a target of 6.5.
		target = moneyText.transform.position.x - (max + offset);
		if (!smooth)
		{
			tempPos.x = target;
		}
		else
		{
			// velo carries SmoothDamp's velocity between frames; the smoothing time is smoothTime
			// multiplied by the frame time.
			tempPos.x = Mathf.SmoothDamp(tempPos.x, target, ref velo, smoothTime * Time.deltaTime);
		}
		
		transform.position = new Vector3(tempPos.x, transform.position.y, transform.position.z);
	}
}
