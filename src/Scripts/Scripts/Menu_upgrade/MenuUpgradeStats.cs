/*
 * A serializable group of five object references, editable inside an inspector.
 */
using UnityEngine;

[System.Serializable]
public class MenuUpgradeStats
{
	public GameObject damage;
	public GameObject speed;
	public GameObject zoom;
	public GameObject stability;
	public GameObject amount;
}
