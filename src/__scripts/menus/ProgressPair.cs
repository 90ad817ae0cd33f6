/*
 * Deactivates every listed sibling pair and then activates this object, so only this pair shows.
 */
using UnityEngine;

public class ProgressPair : MonoBehaviour {
    public GameObject[] otherRewardPairs;

    public void Show() {
        foreach (GameObject pair in this.otherRewardPairs) {
            pair.SetActive(false);
        }
        gameObject.SetActive(true);
    }
}
