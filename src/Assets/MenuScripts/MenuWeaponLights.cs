/*
 * Holds three menu lights and a list of per-weapon-type intensity presets. A caller either applies
 * the preset for a weapon type or sets all three lights to a fixed 1.1.
 */
using System;
using UnityEngine;

public class MenuWeaponLights : MonoBehaviour
{
	public Light baseLight;

	public Light backLight;

	public Light supportLight;

	public MenuWeaponLights.Preset[] presets;

	private void OnEnable()
	{
	}

	/// <summary>
	/// Scans presets in order and applies only the first whose weaponType matches. With no match,
	/// all three lights keep their current intensities.
	/// </summary>
	public void SetLightsForWeapon(int type)
	{
		for (int i = 0; i < presets.Length; i++)
		{
			MenuWeaponLights.Preset preset = presets[i];
			if (preset.weaponType == type)
			{
				this.baseLight.intensity = preset.baseIntensity;
				this.backLight.intensity = preset.backIntensity;
				this.supportLight.intensity = preset.supportIntensity;
				break;
			}
		}
	}

	public void SetLightsOne()
	{
		this.baseLight.intensity = 1.1f;
		this.backLight.intensity = 1.1f;
		this.supportLight.intensity = 1.1f;
	}

	[Serializable]
	public class Preset
	{
		public int weaponType;

		public float baseIntensity;

		public float backIntensity;

		public float supportIntensity;
	}
}
