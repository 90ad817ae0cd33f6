/*
 * Each time it is enabled, shows a badge with the remaining uses for each tuning on the active
 * weapon and helmet that has a nonzero type: weapon camo, weapon handling, helmet camo and helmet
 * aero. Visible badges are placed left to right in that order through SetPosition, which shares
 * the positionCount cursor that OnEnable resets to zero. With count_minus set, each enable also
 * subtracts a running replay count from the shown values.
 */
using UnityEngine;

public class MenuMapSelectWeaponCamo : MonoBehaviour 
{
	public GameObject		weaponCamo;
	public tk2dTextMesh		weaponCamoValueMesh;	
	public tk2dSprite		weaponCamoIcon;
	
	public GameObject		weaponHandling;
	public tk2dTextMesh		weaponHandlingValueMesh;	
	public tk2dSprite		weaponHandlingIcon;
	
	public GameObject		helmetCamo;
	public tk2dTextMesh		helmetCamoValueMesh;	
	public tk2dSprite		helmetCamoIcon;
	
	public GameObject		helmetAero;
	public tk2dTextMesh		helmetAeroValueMesh;	
	public tk2dSprite		helmetAeroIcon;	
	
	Weapon		activeweapon;
	Helmet 		activehelmet;
	int			positionCount;
	/// <summary>
	/// When true, every enable counts as one more replay and the shown remaining uses go down by
	/// that count.
	/// </summary>
	public bool	count_minus = false;
	/// <summary>
	/// Starts at -1 so the first counted enable makes it 0; for example, 5 uses left shows 5, then
	/// 4, then 3 on later enables.
	/// </summary>
	int			count_replay = -1;
	
		
	void OnEnable()
	{
		activeweapon = Weapons.GetActiveWeapon();
		activehelmet = Helmets.GetActiveHelmet();
		// Resets the slot cursor so each enable lays out the badges from the first position again.
		positionCount = 0;
		
		if(count_minus)
		{
			count_replay += 1;
		}
		
		// A type of zero means no camo is fitted; its badge is hidden and takes no slot, so later
		// badges move left.
		if(activeweapon.camo_type > 0)
		{
			weaponCamo.SetActive(true);
			int val = activeweapon.camo_leftuses;
			if(count_minus){
				
				val = activeweapon.camo_leftuses - count_replay;
			}
				weaponCamoValueMesh.text = val.ToString();
			weaponCamoIcon.SetSprite(activeweapon.CamoName);
			SetPosition(weaponCamo);
		}
		else
		{
			weaponCamo.SetActive(false);
		}
		
		if(activeweapon.handling_type > 0)
		{
			weaponHandling.SetActive(true);
			int val = activeweapon.handling_leftuses;
			if(count_minus){
				
				val = activeweapon.handling_leftuses - count_replay;
			}
				weaponHandlingValueMesh.text = val.ToString();
			weaponHandlingIcon.SetSprite(activeweapon.HandlingName);
			SetPosition(weaponHandling);
		}
		else
		{
			weaponHandling.SetActive(false);
		}
		
		if(activehelmet.camo_type > 0)
		{
			helmetCamo.SetActive(true);
			int val = activehelmet.camo_leftuses;
			if(count_minus){
				
				val = activehelmet.camo_leftuses - count_replay;
			}
			helmetCamoValueMesh.text = val.ToString();
			helmetCamoIcon.SetSprite(activehelmet.CamoName);
			SetPosition(helmetCamo);
		}
		else
		{
			helmetCamo.SetActive(false);
		}
		
		if(activehelmet.aero_type > 0)
		{
			helmetAero.SetActive(true);
			int val = activehelmet.aero_leftuses;
			if(count_minus){
				
				val = activehelmet.aero_leftuses  - count_replay;
			}
			helmetAeroValueMesh.text = val.ToString();
			helmetAeroIcon.SetSprite(activehelmet.AeroName);
			SetPosition(helmetAero);
		}
		else
		{
			helmetAero.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each call takes the next slot 180 units to the right of the last, giving x = -78, -258, -438
	/// and -618 for up to four badges; y and z keep their values.
	/// </summary>
	void SetPosition(GameObject tuning)
	{
		int posx = -78 - positionCount*180;
		positionCount++;
		
		tuning.transform.localPosition = new Vector3(posx, tuning.transform.localPosition.y, tuning.transform.localPosition.z);		
	}
	
}
