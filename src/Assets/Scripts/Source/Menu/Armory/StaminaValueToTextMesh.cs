/*
 * At Start, puts the server's stamina cost for the game to load into this text mesh.
 */
using UnityEngine;

public class StaminaValueToTextMesh : MonoBehaviour {
	// Use this for initialization
	void Start () {
        tk2dTextMesh current = GetComponent<tk2dTextMesh>();
        current.text = ServerData.GetStaminaCost(SniperArena.gametoload.ToString()).ToString();
        current.Commit();
	}
}
