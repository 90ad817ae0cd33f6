using System.Collections;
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
	public GameScope scope;

	public Limits zoomFOVLimits = new Limits();
	public Limits zoomTextLimits = new Limits();
	public double FOVSpeed;
	public GameLooking.NoiseParams noiseParams = new GameLooking.NoiseParams();

	private bool inScope;
	private float zoom;
	private float normalFOV;
	private float fov;
	private float zoomFOV;
	private float shootFOV;

	void Start()
	{
		normalFOV = fov = mainCamera.fieldOfView;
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

	// The view's field of view eases to the zoom's at FOVSpeed (degrees a second); a shot's kick widens it on top.
	void Update()
	{
		fov = Mathf.MoveTowards(fov, inScope ? zoomFOV : normalFOV, (float)FOVSpeed * Time.deltaTime);
		mainCamera.fieldOfView = fov + shootFOV;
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
		ShowScope(true);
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
		ShowScope(false);
		if (OnScopeSwitch != null)
		{
			OnScopeSwitch(false);
		}
	}

	// The shot's kick: the view is pushed up to stun at stunInSpeed a second, then eased back at stunOutSpeed;
	// its field of view widens by power at fovInSpeed and narrows back at fovOutSpeed (degrees a second).
	public void DoShootEffect(ShootEffect effect)
	{
		StopCoroutine("ShootEffectCoroutine");
		StartCoroutine("ShootEffectCoroutine", effect);
		StopCoroutine("ShootFOVCoroutine");
		StartCoroutine("ShootFOVCoroutine", effect);
	}

	IEnumerator ShootFOVCoroutine(ShootEffect effect)
	{
		while (shootFOV < effect.power)
		{
			shootFOV = Mathf.MoveTowards(shootFOV, effect.power, effect.fovInSpeed * Time.deltaTime);
			yield return null;
		}
		while (shootFOV > 0f)
		{
			shootFOV = Mathf.MoveTowards(shootFOV, 0f, effect.fovOutSpeed * Time.deltaTime);
			yield return null;
		}
	}

	IEnumerator ShootEffectCoroutine(ShootEffect effect)
	{
		float stun = scope.gameLooking.GetStun();
		while (stun < effect.stun)
		{
			scope.gameLooking.SetStun(stun = Mathf.MoveTowards(stun, effect.stun, effect.stunInSpeed * Time.deltaTime));
			yield return null;
		}
		while (stun > 0f)
		{
			scope.gameLooking.SetStun(stun = Mathf.MoveTowards(stun, 0f, effect.stunOutSpeed * Time.deltaTime));
			yield return null;
		}
	}

	// In the scope the view shows and sways with the rifle's noise (a zero speed would make GameLooking's step infinite); out of it, no sway.
	// The scope opens at its widest field of view; left, the view is back to its own field of view and look speed.
	private void ShowScope(bool on)
	{
		scope.view.SetActive(on);
		bool sway = on && noiseParams.speed > 0f && noiseParams.rotateSpeed > 0f;
		scope.gameLooking.SetNoise(sway, sway ? noiseParams : new GameLooking.NoiseParams());
		fov = on ? zoomFOVLimits.max : normalFOV;
		scope.gameLooking.addSensitivityViaZoom = 1f;
	}

	void OnScrollWheelChange(float change)
	{
		if (inScope && change != 0f)
		{
			SetZoom(zoom + (change > 0f ? 1f : -1f));
		}
	}

	// Each zoom step narrows the field of view from zoomFOVLimits.max towards .min and slows the look by addToAddSensitivityViaZoom.
	private void SetZoom(float value)
	{
		zoom = Mathf.Clamp(value, zoomTextLimits.min, zoomTextLimits.max);
		zoomValueMesh.text = "X" + Mathf.RoundToInt(zoom).ToString("00");
		zoomValueMesh.Commit();
		zoomFOV = Mathf.Lerp(zoomFOVLimits.max, zoomFOVLimits.min, Mathf.InverseLerp(zoomTextLimits.min, zoomTextLimits.max, zoom));
		scope.gameLooking.addSensitivityViaZoom = 1f - (zoom - zoomTextLimits.min) * scope.gameLooking.addToAddSensitivityViaZoom;
	}
}
