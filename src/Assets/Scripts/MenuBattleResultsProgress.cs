/*
 * Each frame, compares the width of the icon, the label text and an offset with the width of the
 * progress fill. It then switches the label between an inside and an outside layout, showing or
 * hiding the icon and setting the position-correction flag on the icon's parent to match.
 */
using UnityEngine;

public class MenuBattleResultsProgress : MonoBehaviour {

    public tk2dTextMesh rp_label;
    public tk2dSprite rp_icon;
    public tk2dSlicedSprite progress_fill;
    public float offset;

    public Color inColor;
    public Color outColor;

    void Update()
    {
        // For example, icon 20 + text 60 + offset 10 = 90, so a fill 90 or narrower gets the
        // outside layout.
        if (rp_icon.GetBounds().size.x + rp_label.GetEstimatedMeshBoundsForString(rp_label.text).size.x + offset >= progress_fill.dimensions.x)
        {
            // The label colour acts as the layout state, so the changes below run once per switch
            // instead of every frame.
            if(rp_label.color != outColor)
            {
                GUISlicesSpritePosCorrection spritesCorrection = rp_icon.transform.parent.GetComponent<GUISlicesSpritePosCorrection>();
                spritesCorrection.inverted = true;
                rp_label.color = outColor;
                rp_label.anchor = TextAnchor.MiddleLeft;
                rp_icon.gameObject.SetActive(false);
            }
        }
        else
        {
            if(rp_label.color != inColor)
            {
                GUISlicesSpritePosCorrection spritesCorrection = rp_icon.transform.parent.GetComponent<GUISlicesSpritePosCorrection>();
                spritesCorrection.inverted = false;
                rp_label.color = inColor;
                rp_label.anchor = TextAnchor.MiddleRight;
                rp_icon.gameObject.SetActive(true);
            }
        }
    }
}
