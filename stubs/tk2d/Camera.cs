// Stand-in for 2D Toolkit (tk2d): tk2dCamera, tk2dCameraAnchor, tk2dUICamera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance;

	// The screen's size in pixels (no resolution override).
	public Vector2 TargetResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	// The visible area in camera units, centred on the camera.
	public Rect ScreenExtents
	{
		get
		{
			Vector2 r = TargetResolution;
			return new Rect(-r.x / 2f, -r.y / 2f, r.x, r.y);
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera;
	public Vector2 AnchorOffsetPixels;
}

public class tk2dUICamera : MonoBehaviour
{
	public Camera HostCamera
	{
		get { return GetComponent<Camera>(); }
	}

	void OnEnable()
	{
		if (!tk2dUIManager.allCameras.Contains(this))
			tk2dUIManager.allCameras.Add(this);
	}

	void OnDisable()
	{
		tk2dUIManager.allCameras.Remove(this);
	}
}
