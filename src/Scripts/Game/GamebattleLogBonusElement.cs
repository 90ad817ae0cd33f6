/*
 * Builds one battle log row for a map bonus. The x positions accumulate from the flag's bounds and
 * the estimated string bounds of the two text meshes. Setup therefore has to run after shooterText
 * and valueText hold their final text, and nothing in this class calls it by itself.
 */
using UnityEngine;

public class GamebattleLogBonusElement : MonoBehaviour {

    public MapBonus.MapBonusType bonustype;
    public tk2dTextMesh shooterText;
    public tk2dTextMesh valueText;
    public tk2dSprite shooterFlagSprt;
    public GameObject[] bonusIcons; // one per MapBonus.MapBonusType
    public float flagoffset = 17f;
    public float iconwidth = 40f;

    // Shows the icon of the bonus and lines up flag, nickname, icon and value, centred.
    public void Setup(){
        float pos_x = shooterFlagSprt.GetBounds().size.x + flagoffset;
        shooterText.transform.localPosition = new Vector3(pos_x, shooterText.transform.localPosition.y, shooterText.transform.localPosition.z);
        pos_x += shooterText.GetEstimatedMeshBoundsForString(shooterText.text).size.x + flagoffset;
        for(int i = 0; i < bonusIcons.Length; i++){
            // All icons get the same x, including the hidden ones, so the array order must follow
            // the enum's order.
            bonusIcons[i].SetActive(i == (int)bonustype);
            bonusIcons[i].transform.localPosition = new Vector3(pos_x, bonusIcons[i].transform.localPosition.y, bonusIcons[i].transform.localPosition.z);
        }
        pos_x += iconwidth;
        valueText.transform.localPosition = new Vector3(pos_x, valueText.transform.localPosition.y, valueText.transform.localPosition.z);
        pos_x += valueText.GetEstimatedMeshBoundsForString(valueText.text).size.x;
        // Example: a flag 30 wide, a name 100 wide and a value 50 wide give 30+17+100+17+40+50 =
        // 254. The row then moves to x = -127.
        transform.localPosition = new Vector3((pos_x / 2f) * -1f, transform.localPosition.y, transform.localPosition.z);
    }
}
