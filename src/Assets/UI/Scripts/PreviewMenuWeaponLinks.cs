/*
 * Holds scene references for the weapon preview menu, such as its loading bundle, lights, position
 * and size correction, loading UI and two blocks, and writes the weapon description.
 */
using UnityEngine;

public class PreviewMenuWeaponLinks : MonoBehaviour {
    public LoadingBundle weaponsLoading;
    public MenuWeaponLights lights;
    public MenuPreviewWeaponPosCorrection posCorrection;
    public MenuPreviewWeaponSizeCorrection posScale;
    public MenuWeaponLoaded weaponLoaded;
    public tk2dTextMesh loadinglabel;
    public tk2dUIProgressBar loadingbar;
    public GameObject camoblock;
    public GameObject modelblock;
    [SerializeField]
    private tk2dTextMesh m_WeaponDescription;

    public void UpdateDesc(string desc, string rankpointsBonus)
    {
        m_WeaponDescription.text = desc;
        // The bonus string is appended with no separator, so any spacing or line break must
        // already be in one of the two strings.
        m_WeaponDescription.text += rankpointsBonus;
    }
}
