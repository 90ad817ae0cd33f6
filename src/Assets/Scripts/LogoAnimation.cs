/*
 * Drives a logo intro from Animator events: TwitchEvent starts a camera-anchor shake,
 * ShowLoadingBar starts a loading bar that grows to full width, and AnimationEndEvent turns off
 * motion blur. Update consumes the event flags frame by frame. Once the bar reaches full width, a
 * coroutine drains the progress bar from 1 to 0 while fading the label in, then invokes OnReady.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LogoAnimation : MonoBehaviour
{
	public delegate void OnReadyDeligate();
	public OnReadyDeligate OnReady;
	
	#region animation params
	[Range(0, 5)]
	public float twitchTime = 1f;
	[Range(0, 100)]
	public float twitchValue = 100f;
	[Range(0, 2)]
	public float twitchDamping = 1.05f;
	
	public MotionBlur motionBlur;
	
	public Transform loading;
	public Vector3 loadingLocalPosition;
	public float showSpeed = 3f;

	public bool showLoading;
	public tk2dSlicedSprite loadingBg;
	public tk2dSlicedSprite loadingBar;
	public tk2dTextMesh loadingLabel;
	
	public GUItk2dSpriteColor[] bgColorComponents;
	public Color bgColor;

	public tk2dCameraAnchor anchor;

	public bool twitch;

	/// <summary>
	/// SmoothDamp velocities: 0 and 1 for the background and bar widths, 2 for the label alpha, 3
	/// for the progress value.
	/// </summary>
	private float[] velo = new float[4];
	/// <summary>
	/// Current shake amplitude in pixels, shrunk every frame by twitchDamping.
	/// </summary>
	private float twitchValue_;
	private float time_;
	/// <summary>
	/// Set once the current shake is initialized, so the amplitude and start time are taken only on
	/// its first frame.
	/// </summary>
	private bool twitch_;
	private bool showLoading_;
	private Vector2 twitchVector;
	private tk2dUIProgressBar progressBar;
	#endregion
	

	#region monobehaviour functions
	void Awake()
	{
		SetBackgroundColors();
		time_ = Time.realtimeSinceStartup;

		loading.localPosition = loadingLocalPosition;

		// Alpha 0 keeps both bars invisible until ShowLoadingBar fires.
		loadingBg.color = new Color(
			loadingBg.color.r,
			loadingBg.color.g,
			loadingBg.color.b,
			0);
		loadingBar.color = new Color(
			loadingBar.color.r,
			loadingBar.color.g,
			loadingBar.color.b,
			0);
	}
	#endregion
	
	
	#region animation events
	public void TwitchEvent( AnimationEvent evt )
	{
		twitch = true;
	}

	public void AnimationEndEvent( AnimationEvent evt )
	{
		motionBlur.enabled = false;
	}

	public void ShowLoadingBar( AnimationEvent evt )
	{
		showLoading = true;
	}
	#endregion
	
	
	#region private functions
	private void SetBackgroundColors()
	{
		foreach (GUItk2dSpriteColor bgColorComponent in bgColorComponents)
		{
			bgColorComponent.color = bgColor;
		}
	}
	
	private void Update()
	{
		// Position and colors are reapplied every frame, not only in Awake.
		loading.localPosition = loadingLocalPosition;
		SetBackgroundColors();

		if( twitch )
		{
			if( !twitch_ )
			{
				twitchValue_ = twitchValue;
				twitchVector = new Vector2(UnityEngine.Random.Range(twitchValue_ * -1, twitchValue_), 
			                           UnityEngine.Random.Range(twitchValue_ * -1, twitchValue_));
				twitch_ = true;
				time_ = Time.realtimeSinceStartup;
			}

			// The offset applied this frame was rolled on the previous frame; the next one is
			// rolled below with the reduced amplitude.
			anchor.AnchorOffsetPixels = twitchVector;
			// With twitchValue 100 and damping 1.05 the amplitude is about 95.2 after one frame
			// and about 10.1 after 47 frames; a damping below 1 makes it grow.
			twitchValue_ /= twitchDamping;
			twitchVector = new Vector2(UnityEngine.Random.Range(twitchValue_ * -1, twitchValue_), 
			                           UnityEngine.Random.Range(twitchValue_ * -1, twitchValue_));

			// Duration is measured in real time, so the shake ends after twitchTime seconds
			// whatever the time scale.
			if( (time_ + twitchTime) <= Time.realtimeSinceStartup )
			{
				anchor.AnchorOffsetPixels = Vector2.zero;
				twitch_ = false;
				twitch =  false;
			}
		}

		if (showLoading)
		{
			if (!showLoading_)
			{
				// First frame only: both bars start at zero width and zero x, the background at
				// alpha 0.33, the bar opaque and the label hidden.
				loadingBg.color = new Color(
					loadingBg.color.r,
					loadingBg.color.g,
					loadingBg.color.b,
					0.33f);
				loadingBar.color = new Color(
					loadingBar.color.r,
					loadingBar.color.g,
					loadingBar.color.b,
					1f);

				loadingBg.dimensions = new Vector2(0, loadingBg.dimensions.y);
				loadingBar.dimensions = new Vector2(0, loadingBar.dimensions.y);

				loadingBg.transform.localPosition = new Vector3(0, 
				                                                loadingBg.transform.localPosition.y, 
				                                                loadingBg.transform.localPosition.z);
				loadingBar.transform.localPosition = new Vector3(0, 
				                                                loadingBar.transform.localPosition.y, 
				                                                loadingBar.transform.localPosition.z);

				loadingLabel.color = new Color(loadingLabel.color.r,
				                               loadingLabel.color.g,
				                               loadingLabel.color.b,
				                               0);


				showLoading_ = true;
			}

            // The smoothing time is showSpeed times the frame time, for example 0.05 seconds for
            // showSpeed 3 at 60 frames per second.
            loadingBg.dimensions = new Vector2(Mathf.SmoothDamp(loadingBg.dimensions.x, 
			                                                    1000, 
			                                                    ref velo[0], 
			                                                    showSpeed * Time.deltaTime), 
			                                       loadingBg.dimensions.y);
			// x stays at minus half the width, so a width of 400 gives x -200 and the full 1000
			// gives -500.
			loadingBg.transform.localPosition = new Vector3(loadingBg.dimensions.x / 2 * -1, 
			                                                loadingBg.transform.localPosition.y, 
			                                                loadingBg.transform.localPosition.z);
			
			loadingBar.dimensions = new Vector2(Mathf.SmoothDamp(loadingBar.dimensions.x, 
			                                                    1000, 
			                                                    ref velo[1], 
			                                                    showSpeed * Time.deltaTime), 
			                                       loadingBar.dimensions.y);
			loadingBar.transform.localPosition = new Vector3(loadingBar.dimensions.x / 2 * -1, 
			                                                 loadingBar.transform.localPosition.y, 
			                                                 loadingBar.transform.localPosition.z);

			// SmoothDamp only approaches 1000, so at 998 the widths and positions are snapped to
			// their final values.
			if (loadingBg.dimensions.x >= 998)
			{
				loadingBg.dimensions = new Vector2(1000, loadingBg.dimensions.y);
				loadingBar.dimensions = new Vector2(1000, loadingBar.dimensions.y);

				loadingBg.transform.localPosition = new Vector3(-500, 
				                                                loadingBg.transform.localPosition.y, 
				                                                loadingBg.transform.localPosition.z);
				loadingBar.transform.localPosition = new Vector3(-500, 
				                                                loadingBar.transform.localPosition.y, 
				                                                loadingBar.transform.localPosition.z);

				showLoading_ = false;
				showLoading = false;

				// The progress bar is the bar sprite's parent, and it recalculates its dimensions
				// for the new width before the animation starts.
				progressBar = loadingBar.transform.parent.GetComponent<tk2dUIProgressBar>();
				progressBar.RecalculateDimensions();

				// Started by name, so the string must match the coroutine's method name.
				StartCoroutine("ProgressDegreesAnimation");
			}
		}
	}

	private IEnumerator ProgressDegreesAnimation()
	{
		progressBar.Value = 1f;
		float speed = 0.5f;
		// Runs for 0.5 seconds of game time; the SmoothDamp smoothing time, speed minus t, shrinks
		// toward zero and pulls the label alpha to 1 and the progress value to 0 ever faster.
		for (float t = 0; t <= speed; t += Time.deltaTime)
		{
			loadingLabel.color = new Color(loadingLabel.color.r,
			                               loadingLabel.color.g,
			                               loadingLabel.color.b,
			                               Mathf.SmoothDamp(loadingLabel.color.a, 1, ref velo[2], speed - t));
			progressBar.Value = Mathf.SmoothDamp(progressBar.Value, 0, ref velo[3], speed - t);
			yield return 0;
		}
		// Final values are set exactly because the loop can stop short of its targets.
		loadingLabel.color = new Color(loadingLabel.color.r,
		                               loadingLabel.color.g,
		                               loadingLabel.color.b,
		                               1);
		progressBar.Value = 0;

		if (OnReady != null)
		{
			OnReady();
		}
	}
	#endregion
}
