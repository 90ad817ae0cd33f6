/*
 * Counts clicks and clears the asset cache on the sixth click and every one after, since the check
 * comes before the increment.
 */
using UnityEngine;

public class ResetCacheButton : MonoBehaviour {
    private int clicks;

    void Start () {
        this.GetComponent<tk2dUIItem>().OnClick += this.OnClick;
    }

    void OnClick () {
        if (this.clicks >= 5) {
            Caching.CleanCache();
            Debug.Log("Cleaning cache");
        }
        this.clicks += 1;
    }
}
