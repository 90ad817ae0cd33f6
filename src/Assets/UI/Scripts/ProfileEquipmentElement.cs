/*
 * A clickable profile row bound to one weapon and helmet. Init stores the pair, subscribes to the
 * button, centres the two text meshes by shifting the first left by half their combined width, and
 * sizes the collider to match. A click hands the pair to the menu's CustomInit.
 */
using UnityEngine;

public class ProfileEquipmentElement : MonoBehaviour
{

    public tk2dTextMesh textMesh1;
    public tk2dTextMesh textMesh2;
    public PlayerProfile.Weapon weapon;
    public PlayerProfile.Helmet helmet;

    public ProfileEquipmentsMenu profileEquipmentsMenu;
    public BoxCollider boxColl;
    public Button button;

    public void Init(PlayerProfile.Weapon customWeapon, PlayerProfile.Helmet customHelmet, ProfileEquipmentsMenu profEquip)
    {
        weapon = customWeapon;
        helmet = customHelmet;
        profileEquipmentsMenu = profEquip;

        button.OnPressed += ButtonClick;
        float a;
        a = textMesh1.GetEstimatedMeshBoundsForString(textMesh1.text).size.x + textMesh2.GetEstimatedMeshBoundsForString(textMesh2.text).size.x;
        textMesh1.transform.localPosition = new Vector3(-a / 2, textMesh1.transform.localPosition.y, textMesh1.transform.localPosition.z);
        boxColl.size = new Vector3(a, textMesh1.GetEstimatedMeshBoundsForString(textMesh1.text).size.y, 1);
    }

    void ButtonClick()
    {
        profileEquipmentsMenu.CustomInit(weapon, helmet);
        // Unsubscribing here and in OnDisable stops one row from firing twice, since each Init
        // call adds a new handler.
        button.OnPressed -= ButtonClick;
    }

    void OnDisable()
    {
        button.OnPressed -= ButtonClick;
    }

}
