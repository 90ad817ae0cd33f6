/*
 * Shows the loader object only once the component has been enabled for more than half a second,
 * while the progress bar value is changing and sits strictly between 0 and 1.
 */
using UnityEngine;

public class MenuLoaderActivateOffset : MonoBehaviour 
{
	public GameObject		loader;	
	public tk2dUIProgressBar	progressbar;
	float onenabletime;
	float waitsecs = .5F;
	float oldprogressvalue;
	
	public void OnEnable()
	{
		onenabletime = Time.time;
	}
	
	void Update()
	{
		if(Mathf.Abs(onenabletime - Time.time) > waitsecs)
		{			
			// A value that moved since the previous frame turns the loader on; a bar resting at 0
			// or 1 turns it off again.
			if(oldprogressvalue != progressbar.Value)
			{
				loader.SetActive(true);
			}
			
			if(progressbar.Value == 1F || progressbar.Value == 0F)
			{			
				loader.SetActive(false);
			}
		}
		else
		{
			loader.SetActive(false);
		}
		
		oldprogressvalue = progressbar.Value;
	}	
}
