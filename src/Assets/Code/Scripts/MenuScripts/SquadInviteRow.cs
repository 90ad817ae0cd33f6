/*
 * Row for a squad invite whose profile button opens the squad menu for squad_id. The button
 * handler is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class SquadInviteRow : MonoBehaviour
{
	private tk2dCamera guicamera;

	public tk2dSlicedSprite border;

	public GameObject[] element;

	public tk2dSprite squadEmblem;

	public tk2dTextMesh squadName;

	public tk2dTextMesh squadRankpoint;

	public tk2dSprite userBadge;

	public tk2dSprite userFlag;

	public tk2dSprite userAvatar;

	public tk2dTextMesh userName;

	public Button ProfileButton;

	public int squad_id;

	public float Multiplier = 0.92f;

	private void OnEnable()
	{
	}

	public void Init(int battle)
	{
	}

	private void Awake()
	{
		if (ProfileButton != null)
		{
			ProfileButton.OnPressed += OnProfileButton;
		}
	}

	private void OnProfileButton()
	{
		// Overwrites MenuSquad.squadID without touching prev_squadID, then navigates to the object
		// named SquadMenu.
		MenuSquad.squadID = squad_id;
		MenuNavigator menuNavigator = Object.FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		MenuElements squadMenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
		menuNavigator.SetNextmenu(squadMenu);
	}

	private void OnDestroy()
	{
		if (ProfileButton != null)
		{
			ProfileButton.OnPressed -= OnProfileButton;
		}
	}
}
