/*
 * Moves a weapon model loaded in the armory menu to a local position set per weapon type. Start
 * subscribes to menuWeaponLoaded.OnLoaded, and each load applies the first scaleWeapons entry
 * whose weaponType matches.
 */
using UnityEngine;

public class MenuArmoryPosCorrection : MonoBehaviour {

	public MenuWeaponLoaded menuWeaponLoaded;

	public ScaleWeapons[] scaleWeapons;
		
	void Start(){
		menuWeaponLoaded.OnLoaded += OnLoaded;
	}

	void OnLoaded (int weaponType, GameObject weapon)
	{
		CorrectPosition(weaponType,weapon);
	}
	
	public void CorrectPosition(int weaponType, GameObject weapon)
	{
		for(int i = 0; i < scaleWeapons.Length; i++)
		{
			if (weaponType == scaleWeapons[i].weaponType)
			{
				weapon.transform.localPosition = scaleWeapons[i].localPosition;
				break;
			}
		}
	}
	
	[System.Serializable]
	public class ScaleWeapons
	{
		public int weaponType;
		public Vector3 localPosition;
	}

}
