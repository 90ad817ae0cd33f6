/*
 * Exposes a title text mesh, a tk2d UI mask and an object for the inspector to fill.
 */
using UnityEngine;

public class BS_HeaderSingle : MonoBehaviour
{
	public tk2dTextMesh titleMesh;
	public tk2dUIMask winmask;
	public GameObject youwinmeshes;
}
