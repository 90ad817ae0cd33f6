/*
 * Fills one entry of a rank list: a rank name translated by index, icons from an array of sprite
 * names, and optional removal of the row's separator child.
 */
using UnityEngine;

public class RankItemRow : MonoBehaviour {
	
	public tk2dSprite[] rankIcons;
	public tk2dTextMesh rankNameLabel;
	public Color playerRankColor = Color.yellow;

    public void SetRankName(int index,string playerRank) {
		// The key is built from the index, so index 3 looks up RANK_3_RANKLIST.
		rankNameLabel.text = Localization.GetTranslationForWord(Localization.GetWord("RANK_"+index+"_RANKLIST")); 
	}

	public void SetRankIcons(string[] texturesArray) {
		// Fewer than three icons makes the whole call do nothing.
		if (rankIcons == null || rankIcons.Length < 3) {
			return;
		}

		if (texturesArray != null) {
			for (int i = 0; i < texturesArray.Length; i++) {

				// A null or empty name leaves that icon untouched.
				if (!string.IsNullOrEmpty(texturesArray[i])) {
					rankIcons[i].SetSprite(texturesArray[i]);
					rankIcons[i].renderer.enabled = true;
				}
			}
		}
	}

	public void RemoveSeparator () {
		Transform separator = transform.FindChild("Separator");
		if (separator != null) {
			Destroy(separator.gameObject);
		}
	}
}
