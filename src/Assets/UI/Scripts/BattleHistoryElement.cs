/*
 * Lays out one battle history row by storing the battle number and spacing the row's column
 * objects evenly.
 */
using UnityEngine;

public class BattleHistoryElement : MonoBehaviour
{
    public tk2dSlicedSprite border;
    public GameObject[] element;
    public float Multiplier = 0.92f;
    public int battle;

    // spreads the row's columns over the width of the menu's border
    public void Init(int battle)
    {
        this.battle = battle;
        float width = border.dimensions.x * Multiplier;
        for (int i = 0; i < element.Length; i++)
        {
            Vector3 pos = element[i].transform.localPosition;
            // Each column is centred in an equal slice. With a border 1000 wide, width is 920, so
            // four columns sit at -345, -115, 115 and 345.
            element[i].transform.localPosition = new Vector3(-width / 2 + width * (i + 0.5f) / element.Length, pos.y, pos.z);
        }
    }
}
