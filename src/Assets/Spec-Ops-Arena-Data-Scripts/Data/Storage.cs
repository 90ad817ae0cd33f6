/*
 * Holds, for the inspector to fill, seventeen hands animator controllers, one per rifle name, plus
 * a list of Rifle setups and one prefab. It has no methods, so nothing here links a controller to
 * its list entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class Storage : MonoBehaviour
{
    public RuntimeAnimatorController AS50HandsController;
    public RuntimeAnimatorController AWMHandsController;
    public RuntimeAnimatorController BarretHandsController;
    public RuntimeAnimatorController CheytacHandsController;
    public RuntimeAnimatorController L42EnfieldHandsController;
    public RuntimeAnimatorController M21HandsController;
    public RuntimeAnimatorController PGMHandsController;
    public RuntimeAnimatorController PSG1HandsController;
    public RuntimeAnimatorController SR25HandsController;
    public RuntimeAnimatorController SVDHandsController;
    public RuntimeAnimatorController VyhlopHandsController;
    public RuntimeAnimatorController OrsisHandsController;
    public RuntimeAnimatorController DSR50HandsController;
    public RuntimeAnimatorController TRAC300HandsController;
    public RuntimeAnimatorController Vyhlop2HandsController;
    public RuntimeAnimatorController Barret2HandsController;
    public RuntimeAnimatorController PGM2HandsController;

    /// <summary>
    /// Starts as an empty list rather than null. Each Rifle entry gives a name, a bolt or auto
    /// type, an ammo count and three delays.
    /// </summary>
    public List<Rifle> RiflesArray = new List<Rifle>();
    public GameObject CasePrefab;
}
