/*
 * Exposes a sliced background sprite and two text meshes to the inspector; no logic.
 */
using UnityEngine;

public class BS_HeaderTeam : MonoBehaviour
{
	public tk2dSlicedSprite background;
	public tk2dTextMesh teamName;
	public tk2dTextMesh teamRankpoints;
}
