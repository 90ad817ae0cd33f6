/*
 * Moves the object to the local position of the first preset whose weaponType matches; with no
 * match the position stays unchanged.
 */
using UnityEngine;

public class MenuPreviewWeaponPosCorrection : MonoBehaviour {
	[System.Serializable] public class Preset
	{
		public int weaponType;
		public Vector3 position;
	}
	
	public Preset[] presets;

	void OnEnable () {
	}
	
	public void CorrectPose (int weaponType)
	{
		foreach(var preset in presets)
		{
			if(preset.weaponType == weaponType)
			{
				transform.localPosition = preset.position;
				break;
			}
		}
	}
}
