/*
 * Writes the value into the label, deactivates the other pairs and activates this one, so a single
 * pair shows.
 */
using UnityEngine;

public class RewardPair : MonoBehaviour {
    public tk2dTextMesh valueLbl;
    public GameObject[] otherRewardPairs;

    public void Show(int value) {
        this.valueLbl.text = value.ToString();
        foreach (GameObject pair in this.otherRewardPairs) {
            pair.SetActive(false);
        }
        gameObject.SetActive(true);
    }
}
