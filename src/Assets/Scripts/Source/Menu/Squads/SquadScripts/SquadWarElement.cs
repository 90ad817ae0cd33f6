/*
 * Fills one row of a squad war history: date, squad name, two kill counts, two death counts, a
 * loss tint and an emblem, all written straight to the tk2d widgets by Init.
 */
using UnityEngine;

public class SquadWarElement : MonoBehaviour
{
    public tk2dTextMesh Date;
    public tk2dTextMesh SquadName;
    public tk2dTextMesh Kills1;
    public tk2dTextMesh Kills2;
    public tk2dTextMesh Deaths1;
    public tk2dTextMesh Deaths2;
    public tk2dSprite WhoWon;
    public tk2dSprite Emblem;

    private readonly Color lossColor = Color.red;

    public void Init(string date, string name, int kills1, int kills2, int deaths1, int deaths2, int emblem, bool weWon = true)
    {
        Date.text = date;
        SquadName.text = name;
        Kills1.text = kills1.ToString();
        Kills2.text = kills2.ToString();
        Deaths1.text = deaths1.ToString();
        Deaths2.text = deaths2.ToString();
        // Only a loss changes the tint, and only when WhoWon is assigned; a win keeps the sprite's
        // existing colour.
        if (!weWon && (bool)WhoWon)
        {
            WhoWon.color = lossColor;
        }

        // An emblem id of 0 hides the emblem object instead of looking a name up in Shop.emblems.
        if (emblem != 0)
        {
            Emblem.SetSprite(Shop.emblems[emblem].name);
        }
        else
        {
            Emblem.gameObject.SetActive(false);
        }
    }
}
