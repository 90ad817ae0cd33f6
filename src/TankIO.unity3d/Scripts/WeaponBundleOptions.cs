/*
 * Extends the menu bundle data with a weapon's battle models, its shell case and its model's
 * default position and rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponBundleOptions : BundleOptions
{
    public List<GameObject> gameModel = new List<GameObject>();  // loaded battle models
    public GameObject caseModel;            // loaded shell case
    public Vector3 modelDefaultPos;
    public Quaternion modelDefaultRot;

    public WeaponBundleOptions()
    {
    }
}
