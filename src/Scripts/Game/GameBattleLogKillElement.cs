/*
 * Lays out a kill entry's shooter flag, shooter name, action word, target flag and target name
 * left to right, then centres the row on its parent. SetupPosition has to run after the texts are
 * filled in, because the spacing comes from their estimated mesh widths.
 */
using UnityEngine;

public class GameBattleLogKillElement : MonoBehaviour {

    public GameBattleLog.ElementTypes elementType;
    public tk2dTextMesh shooterText;
    public tk2dTextMesh targetText;
    public tk2dTextMesh actionText;
    public tk2dSprite shooterFlagSprt;
    public tk2dSprite targetFlagSprt;
    public float flagoffset = 17f;
    public float actionoffset = 20f;
    public float afteractionoffset = 3f;
    public float leftaddoffset = 0f;
    public float leftaddoncharacteroffset = 4.5f;

    /// <summary>
    /// Each part's x is the running sum of the widths and gaps before it; with a flag 20 wide and
    /// flagoffset 17, the shooter text sits at 37. The final shift adds leftaddoffset plus 4.5 per
    /// character of all three texts, e.g. 15 characters add 67.5, then moves the element left by
    /// half the total.
    /// </summary>
    public void SetupPosition(){
        float pos_x = 0f;
        pos_x += shooterFlagSprt.GetBounds().size.x + flagoffset;
        shooterText.transform.localPosition = new Vector3(pos_x, shooterText.transform.localPosition.y, shooterText.transform.localPosition.z);
        pos_x += shooterText.GetEstimatedMeshBoundsForString(shooterText.text).size.x + actionoffset;
        actionText.transform.localPosition = new Vector3(pos_x, actionText.transform.localPosition.y, actionText.transform.localPosition.z);
        pos_x += actionText.GetEstimatedMeshBoundsForString(actionText.text).size.x + actionoffset + afteractionoffset;
        targetFlagSprt.transform.localPosition = new Vector3(pos_x, targetFlagSprt.transform.localPosition.y, targetFlagSprt.transform.localPosition.z);
        pos_x += targetFlagSprt.GetBounds().size.x + flagoffset;
        targetText.transform.localPosition = new Vector3(pos_x, targetText.transform.localPosition.y, targetText.transform.localPosition.z);

        pos_x += targetText.GetEstimatedMeshBoundsForString(targetText.text).size.x;
        pos_x += leftaddoffset;
        pos_x += shooterText.text.Length * leftaddoncharacteroffset + 
                actionText.text.Length * leftaddoncharacteroffset +
                targetText.text.Length * leftaddoncharacteroffset;
        transform.localPosition = new Vector3((pos_x / 2f) * -1f, transform.localPosition.y, transform.localPosition.z);
    }
}
