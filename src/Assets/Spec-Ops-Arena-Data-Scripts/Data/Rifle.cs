using System;

// A rifle's hands-animation setup; delays are the animations' lengths in milliseconds.
[Serializable]
public class Rifle
{
    public enum Type
    {
        bolt,
        auto
    }

    public string name;
    public Type type;
    public int ammoCount;
    public float shootDelay;
    public float reloadDelay;
    public float zoomDelay;
}
