/*
 * At Start, fills this object's text mesh with a localized label followed by the squad league
 * rank-points value from ServerData. The value is formatted with space group separators and no
 * decimals.
 */
using System.Globalization;
using UnityEngine;

public class SquadRoyalText : MonoBehaviour
{
	private tk2dTextMesh textMesh;
	
	public string wordIndex = "SQUAD_ROYAL_TEXT";
	
	private double value;
	
	private NumberFormatInfo numberFormatInfo;
	
    void Start()
    {
        textMesh = GetComponent<tk2dTextMesh>(); 

        value = ServerData.SQUAD_LEAGUE_1_RANKPOINGS;
        
		// The invariant culture's NumberFormat is read-only, so a clone is needed before changing
		// it; 1234567 then prints as "1 234 567".
		numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		numberFormatInfo.NumberGroupSeparator = " ";
		numberFormatInfo.NumberDecimalDigits = 0;

		
		SetEliteText ();
    }
	
	void SetEliteText()
	{
		string eliteText = Localization.GetTranslationForWord(Localization.GetWord(wordIndex));
		string eliteScore = value.ToString("n", numberFormatInfo);
		
		string textStr = eliteText + " " + eliteScore;
		
		// maxChars is set to the string length so the mesh has room for the whole text.
		textMesh.maxChars = textStr.Length;
		textMesh.text = textStr;
		
		textMesh.Commit();
	}
}
