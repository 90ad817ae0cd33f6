using UnityEngine;

// Blood on the screen when the player is hit: an impact flag shows its splatter, which then fades.
public class BloodSplatter : MonoBehaviour {
    public bool ImpactLow;
    public bool ImpactMedium;
    public bool ImpactHigh;
    public tk2dSprite lowSplatter;
    public tk2dSprite mediumSplatter;
    public tk2dSprite highSplatter;
    public float fadeTime = 1f;

    void Update() {
        Splat(lowSplatter, ref ImpactLow);
        Splat(mediumSplatter, ref ImpactMedium);
        Splat(highSplatter, ref ImpactHigh);
    }

    void Splat(tk2dSprite splatter, ref bool impact) {
        Color c = splatter.color;
        c.a = impact ? 1f : Mathf.Max(0f, c.a - Time.deltaTime / fadeTime);
        splatter.color = c;
        impact = false;
    }
}
