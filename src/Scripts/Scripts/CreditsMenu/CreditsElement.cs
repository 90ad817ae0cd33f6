/*
 * Holds the two text meshes for one credits entry.
 */
using UnityEngine;

public class CreditsElement : MonoBehaviour
{
	public tk2dTextMesh role;
	public tk2dTextMesh peoplename;
}
