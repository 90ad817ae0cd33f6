/*
 * Gathers one row's parts as public fields the Unity inspector can fill: four sliced sprites, five
 * text meshes, eight sprites and three game objects. It has no methods, so nothing here fills or
 * updates them.
 */
using UnityEngine;

public class BS_Row : MonoBehaviour
{
	public tk2dSlicedSprite Bg;
	public tk2dSlicedSprite killerBg;
	public tk2dSlicedSprite border1;
	public tk2dSlicedSprite border2;
	public tk2dTextMesh nicknameMesh;
	public tk2dTextMesh rankpointsMesh;
	public tk2dTextMesh killsMesh;
	public tk2dTextMesh deathsMesh;
	public tk2dTextMesh weaponMesh;
	public tk2dSprite flagSprite;
	public tk2dSprite rankpointsSprite;
	public tk2dSprite avatarIcon;
	public tk2dSprite cupIcon;
	public tk2dSprite weapon_camo_Icon;
	public tk2dSprite weapon_handling_Icon;
	public tk2dSprite helmet_camo_Icon;
	public tk2dSprite helmet_aero_Icon;
	public GameObject acceptIcon;
	public GameObject killerIcon;
	public GameObject info2Container;
}
