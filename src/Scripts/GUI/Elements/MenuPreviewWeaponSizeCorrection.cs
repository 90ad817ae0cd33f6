/*
 * Sets the object's local scale from the first preset whose weaponType matches; with no match the
 * scale stays unchanged.
 */
using UnityEngine;

public class MenuPreviewWeaponSizeCorrection : MonoBehaviour {
	[System.Serializable] public class Preset
	{
		public int weaponType;
		public Vector3 localScale;
	}
	
	public Preset[] presets;

	void OnEnable () {
	}

	public void CorrectScale (int weaponType)
	{
		foreach(var preset in presets)
		{
			if(preset.weaponType == weaponType)
			{
				transform.localScale = preset.localScale;
				break;
			}
		}
	}
}
