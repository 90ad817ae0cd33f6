/*
 * Serializable data holding three texture names, hidden from the Inspector, and a column count.
 */
using UnityEngine;

[System.Serializable]
public class RankItem {

	public static readonly bool USE_DEFAULT_TITLES =  true;

    [HideInInspector]
    public string[] textureNames = new string[3];
    public int columns = 3;

	public RankItem() {
        if (this.textureNames == null) {
            this.textureNames = new string[this.columns];
        }
	}
}
