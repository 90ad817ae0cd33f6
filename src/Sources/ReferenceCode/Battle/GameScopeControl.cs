using UnityEngine;

public class GameScopeControl : MonoBehaviour
{
	[System.Serializable]
	public class Limits
	{
		public float min;
		public float max;
	}

	[System.Serializable]
	public class ShootEffect
	{
		public float power;
		public float stun;
		public float fovInSpeed;
		public float fovOutSpeed;
		public float stunInSpeed;
		public float stunOutSpeed;
	}

	public delegate void OnScopeSwitchDgt(bool isOn);
	public event OnScopeSwitchDgt OnScopeSwitch;

	public Camera mainCamera;
	public Camera gunCamera;
	public GameActionButtons actionButtons;
	public tk2dTextMesh zoomValueMesh;

	public Limits zoomFOVLimits = new Limits();
	public Limits zoomTextLimits = new Limits();
	public double FOVSpeed;

	private bool inScope;
	private float zoom;

	void Start()
	{
		if (tk2dUIManager.Instance != null)
		{
			tk2dUIManager.Instance.OnScrollWheelChange += OnScrollWheelChange;
		}
	}

	void OnDestroy()
	{
		if (tk2dUIManager.Instance != null)
		{
			tk2dUIManager.Instance.OnScrollWheelChange -= OnScrollWheelChange;
		}
	}

	public bool InScope()
	{
		return inScope;
	}

	public void OnScopeButtonDown()
	{
		if (inScope)
		{
			OffScope();
			return;
		}
		inScope = true;
		SetZoom(zoomTextLimits.min);
		if (OnScopeSwitch != null)
		{
			OnScopeSwitch(true);
		}
	}

	public void OffScope()
	{
		if (!inScope)
		{
			return;
		}
		inScope = false;
		if (OnScopeSwitch != null)
		{
			OnScopeSwitch(false);
		}
	}

	void OnScrollWheelChange(float change)
	{
		if (inScope && change != 0f)
		{
			SetZoom(zoom + (change > 0f ? 1f : -1f));
		}
	}

	private void SetZoom(float value)
	{
		zoom = Mathf.Clamp(value, zoomTextLimits.min, zoomTextLimits.max);
		zoomValueMesh.text = "X" + Mathf.RoundToInt(zoom).ToString("00");
		zoomValueMesh.Commit();
	}
}
