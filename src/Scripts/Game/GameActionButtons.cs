/*
 * Holds inspector references to the shoot, hide and scope buttons; it has no logic of its own.
 */
using GalreNor.Unity.Utils;

public class GameActionButtons : UnityEngine.MonoBehaviour {
    public tk2dUIItem shootButton;
    public tk2dUIItem hideButton;
    public tk2dUIItem scopeButton;
}
