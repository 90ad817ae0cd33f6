/*
 * Copies the user's three booster counts into their labels every frame, using index 0 for health,
 * 1 for bullet and 2 for location.
 */
using UnityEngine;

public class ShopBuyBoosterCount : MonoBehaviour 
{

	public tk2dTextMesh boosterBullet;

	public tk2dTextMesh boosterHealth;

	public tk2dTextMesh boosterLocation;

	// Update is called once per frame
	void Update () 
	{
		boosterHealth.text = ""+SAUser.boosters[0];
		boosterBullet.text = ""+SAUser.boosters[1];
		boosterLocation.text = ""+SAUser.boosters[2];
	}
}
