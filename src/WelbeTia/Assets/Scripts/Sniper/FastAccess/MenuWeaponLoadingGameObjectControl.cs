/*
 * Every ticktime seconds (0.5 by default), shows loadinggameobgect while the active weapon has no
 * cached model and hides it once one exists. oldtime holds the time of the last check.
 */
using UnityEngine;

public class MenuWeaponLoadingGameObjectControl : MonoBehaviour
{
    public float oldtime = 0;
    public GameObject loadinggameobgect = null;
    public float ticktime = 0.5f;
	void Update()
	{
	    if(Mathf.Abs(Time.time - oldtime) >= ticktime)
	    {
            Weapon weapon = Weapons.GetActiveWeapon(); 
            if(weapon.bundleOptions.model != null)
            {
                loadinggameobgect.SetActive(false);
            }
            else
            {
                loadinggameobgect.SetActive(true);
            }
            oldtime = Time.time;
	    }
	}
}
