/*
 * Relays DropCase to the WeaponAnimationControl on the object named "WeaponAnimationControl". The
 * lookup runs in Start and again in DropCase if the first lookup found nothing.
 */
using UnityEngine;

public class RifleAnimationCallbacks: MonoBehaviour
{
	WeaponAnimationControl playerSetup;
	void Start()
	{
		GameObject playerSetupGO = GameObject.Find("WeaponAnimationControl");
		if(playerSetupGO==null) return;
        playerSetup = playerSetupGO.GetComponent<WeaponAnimationControl>();
	}
	
	public void DropCase()
	{
		if(playerSetup==null)
		{
			GameObject playerSetupGO = GameObject.Find("WeaponAnimationControl");
			playerSetup = playerSetupGO.GetComponent<WeaponAnimationControl>();
		}
		playerSetup.DropCase();
	}
}
