using UnityEngine;

public class BundleOptions
{
    public int version;                     // bundle version on the file server
    public GameObject model;                // loaded menu model

    public BundleOptions()
    {
    }
}
