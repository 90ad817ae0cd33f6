/*
 * Attaches one SniperArena.Items value to a game object; no logic.
 */
using UnityEngine;

public class ItemTypes : MonoBehaviour {

	public SniperArena.Items item;
}
