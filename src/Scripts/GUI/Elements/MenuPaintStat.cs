/*
 * Inspector-set holder pairing an icon sprite with a text mesh.
 */
using UnityEngine;

public class MenuPaintStat : MonoBehaviour {
	public tk2dSprite	icon;
	public tk2dTextMesh	textMesh;
}
