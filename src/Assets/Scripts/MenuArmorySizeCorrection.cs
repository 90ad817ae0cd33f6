/*
 * Resizes a weapon model loaded in the armory menu. Start subscribes to menuWeaponLoaded.OnLoaded,
 * and each load sets localScale from the first scaleWeapons entry whose weaponType matches; any
 * other type keeps its scale.
 */
using UnityEngine;


public class MenuArmorySizeCorrection : MonoBehaviour {
	
	public MenuWeaponLoaded menuWeaponLoaded;

	public ScaleWeapons[] scaleWeapons;
		
	void Start(){
		menuWeaponLoaded.OnLoaded += OnLoaded;
	}

	void OnLoaded (int weaponType, GameObject weapon)
	{
		CorrectSize(weaponType,weapon);
	}

	
	public void CorrectSize(int weaponType, GameObject weapon)
	{
		for(int i = 0; i < scaleWeapons.Length; i++)
		{
			if (weaponType == scaleWeapons[i].weaponType)
			{
				weapon.transform.localScale = scaleWeapons[i].localScale;
				break;
			}
		}
	}
	
	[System.Serializable]
	public class ScaleWeapons
	{
		public int weaponType;
		public Vector3 localScale;
	}
}
