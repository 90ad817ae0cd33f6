/*
 * Shows map cards in a vertical, wrap-around scrolling list and keeps a side panel in sync with
 * the card treated as selected. Start reads spacing, scale and colours from the template cards and
 * subscribes to UI and socket events. InitMaps then clones the templates into `elements`, destroys
 * the templates, and fills the panel for the battle mode: daily quests, war bids or tournament
 * check-in. Each frame, Update moves `mapsParent` to `offset` and resizes and dims cards by their
 * distance from `center`; outside tournaments, MoveMaps turns drag input into offset changes and
 * snaps to a card. PoseChange rotates `elements` so the list wraps, which keeps index Count/2 - 1
 * as the card every panel reads. Coroutines download missing icons one after another and poll the
 * server for squad data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuMapsScroll : MonoBehaviour
{
	/// <summary>
	/// Chooses which cards InitMaps builds, whether the list scrolls, and which panel (quests, war
	/// bids or tournament registration) is refreshed when the centred card changes.
	/// </summary>
	public SniperArena.BattleMode type;

	/// <summary>
	/// idle means no motion, moving means a finger or mouse is held on the scroll area, and
	/// gotoelement means the list is easing after release toward the card nearest `center`.
	/// </summary>
	public enum States
	{
		idle,
		moving,
		gotoelement
	}

	public States state;

	/// <summary>
	/// `maps` holds template cards that are read in Start and destroyed in InitMaps; after that
	/// only `elements` holds cards, all parented under `mapsParent`.
	/// </summary>
	public Transform mapsParent;
	public Transform center;
	public List<Transform> maps;
	/// <summary>
	/// Local y position given to `mapsParent` every Update; MoveMaps changes it from drag input or
	/// smoothing.
	/// </summary>
	public float offset = 0f;
	/// <summary>
	/// While InitMaps positions the clones, a clone with this name sets `centerPose`, which
	/// MoveMaps compares against when choosing the snap direction.
	/// </summary>
	public string firstmapname = "MapFirst";
	public Vector2 sensitivity = Vector2.one;
	[HideInInspector] public Vector2 input = Vector2.zero;
	private List<Transform> elements;
	/// <summary>
	/// Vertical gap between the first two template cards. It is the unit for scrolling steps, wrap
	/// distance, snap targets and the scale falloff.
	/// </summary>
	private float mapsoffest_y;
	private Vector3 notselectedscale;
	/// <summary>
	/// Multiplied by Time.deltaTime and passed as the SmoothDamp smooth time in MoveMaps.
	/// </summary>
	public float speedtothesameelement = 3f;
	private int centerPose;
	/// <summary>
	/// Offset at the last card boundary crossed; MoveMaps keeps it a multiple of `mapsoffest_y` and
	/// uses it as the snap target.
	/// </summary>
	private float oldoffset;
	private int elementscount;
	private Color notselectedcolor;
	private Color selectedcolor;

	/// <summary>
	/// -1 means no drag is active; OnScrollAreaDown and OnScrollAreaUp set and clear it.
	/// </summary>
	private int scrollFingerId = -1;
	private Vector2 deltaPosition = new Vector2();
	private tk2dUITouch scrollTouch; 
	private Touch scrollTouchUnity;
	/// <summary>
	/// Pointer position from the previous frame; zero means there is no earlier sample, so the
	/// first frame of a drag produces no movement.
	/// </summary>
	private Vector2 positionTouchOnScreen;
	private Vector2 screenSize;
	/// <summary>
	/// Screen-size range over which SetAddSensetivityViaScreen scales drag sensitivity.
	/// </summary>
	private Vector2 minScreenSize = new Vector2(800, 400);
	private Vector2 maxScreenSize = new Vector2(2560, 1600);
	private Vector2 addSensitivityViaScreen;
	private Vector2 addSensitivity;
	private Vector2 addToAddSensitivityViaScreen;
	/// <summary>
	/// SmoothDamp velocity state: `velo` for snapping, `velo2` for scrolling to the last played
	/// map.
	/// </summary>
	private float velo;
	private float velo2;

	/// <summary>
	/// In non-squad modes, template i shows map_order[i]. DownloadMapIcon walks this array in
	/// order, and SetDailyQuests matches `lastplayedid` against the same indices.
	/// </summary>
	private string [] map_order = {"Map04", "Map01", "Map05", "Map03", "Map02"};

	public tk2dTextMesh questDescription;
	public Transform questRewardGroup;
	public tk2dTextMesh questProgress;
	public tk2dTextMesh questHeader;

	public tk2dTextMesh attack_hold;
	public tk2dTextMesh bid_squad;
	public GameObject betButton;
	public GameObject betMaxButton;
	public tk2dTextMesh warBet;
	public tk2dTextMesh warMaxBet;
	private TerritoryBidDialog dialog;
	private int territory_id;

	/// <summary>
	/// Static index into map_order. While not -1 (and not in SquadWar), MoveMaps eases the list
	/// toward it; a drag or SetDailyQuests finding that map centred sets it back to -1.
	/// </summary>
	public static int lastplayedid = -1;

	/// <summary>
	/// Next tournament start in HHMM form, e.g. 1430, picked by SetRegistration and sent by
	/// OnCheckIn.
	/// </summary>
	public static int match_time;
	public GameObject checkInButton;
	public tk2dTextMesh checkInMessage;
	public tk2dTextMesh checkInMatchTime;

	/// <summary>
	/// Counters that the icon download coroutines advance through map_order and territory ids 1 to
	/// 12.
	/// </summary>
	private int map_icon;
	private int territory_icon;

	private void OnScrollAreaDown(tk2dUIItem item)
	{
		// Remembering the finger id lets MoveMaps follow only the touch that started on this area.
		scrollTouch = item.Touch;
		scrollFingerId = scrollTouch.fingerId;
	}

	private void OnScrollAreaUp()
	{
		scrollFingerId = -1;
	}

	private void OnBidsUpdate()
	{
		if (type == SniperArena.BattleMode.SquadWar) {
			SetWarBid();
		}
	}

	private void OnBidUp()
	{
		if (elements.Count <= 4) {
			return;
		}
		// Index Count/2 - 1 is the card kept centred by PoseChange's rotation.
		MenuMapElement [] element = elements[elements.Count / 2 - 1].GetComponentsInChildren<MenuMapElement>();
		if (element.Length <= 0) {
			return;
		}
	}

	/// <summary>
	/// Opens a TerritoryBidDialog for the centred territory, showing its minimum bid and current
	/// bid_up. On confirm it checks the entered number, sends it with WarBidUp and hides the
	/// dialog.
	/// </summary>
	private void OnBidMaxUp()
	{
		if (elements.Count <= 4) {
			return;
		}
		MenuMapElement [] element = elements[elements.Count / 2 - 1].GetComponentsInChildren<MenuMapElement>();
		if (element.Length <= 0) {
			return;
		}
		territory_id = element[0].territory_id;
		dialog = DialogCamera.Instance.CreateDailog<TerritoryBidDialog>();
		dialog.crystalsMin = element[0].min_bid;
		dialog.crystalsMinText.text = element[0].min_bid.ToString() + " - " + Localization.GetTranslationForWord(Localization.GetWord("TERRITORY_MIN_BID"));
		dialog.crystalsText.text = War.territories[territory_id].bid_up.ToString() + " - " + Localization.GetTranslationForWord(Localization.GetWord("TERRITORY_BID"));
		dialog.Show();
		// The input is prefilled only when the player's crystals cover the minimum bid.
		if (Money.Cry >= element[0].min_bid) { 
			StartCoroutine("WarTerritoryBid");
		}
		dialog.button.OnClick += () => {
			if (!dialog.CheckEnteredNumber())
				return;
			SocketServerLink.Instance.WarBidUp(territory_id, int.Parse(dialog.crystalsInput.Text));
			dialog.Hide();
		};
	}

	/// <summary>
	/// Waits 0.2 s after Show, then prefills the lesser of crystals and bid_up (e.g. 500 crystals
	/// and bid_up 800 give 500). It shows the input label, hides the empty placeholder and focuses
	/// the field.
	/// </summary>
	IEnumerator WarTerritoryBid()
	{
		yield return new WaitForSeconds(0.2f);
		dialog.crystalsInput.Text = Math.Min(Money.Cry, War.territories[territory_id].bid_up).ToString();
		dialog.crystalsInput.inputLabel.gameObject.SetActive(true);
		dialog.crystalsInput.emptyDisplayLabel.gameObject.SetActive(false);
		dialog.crystalsInput.SetFocus();
		StopCoroutine("WarTerritoryBid");
	}

	private void OnBidError()
	{
		OnBidsUpdate();
	}

	void Start()
	{
		// Must run before InitMaps: it reads the template spacing, scale and colours, and InitMaps
		// destroys those templates and needs `mapsoffest_y` to place the clones.
		offset = 0f;
		GetComponent<tk2dUIItem>().OnDownUIItem += OnScrollAreaDown;
		GetComponent<tk2dUIItem>().OnUp += OnScrollAreaUp;
		addSensitivity = new Vector2 (2.2f, 2.2f);
		addToAddSensitivityViaScreen = new Vector2 (0.39f, 0.39f);
		addSensitivityViaScreen = Vector2.one;
		screenSize = tk2dCamera.Instance.TargetResolution;
		// Template 0 supplies the selected look and template 1 the unselected look, so at least
		// two templates are needed.
		notselectedscale = maps[1].localScale;
		mapsoffest_y = Mathf.Abs(maps[0].localPosition.y - maps[1].localPosition.y);
		selectedcolor = maps[0].GetComponent<MenuMapElement>().darkerFull.color;
		notselectedcolor = maps[1].GetComponent<MenuMapElement>().darkerFull.color;

		// These handlers are removed again in OnDestroy.
		SocketServerLink.Instance.OnBidsUpdate += OnBidsUpdate;
		SocketServerLink.Instance.OnBidOk += OnBidsUpdate;
		SocketServerLink.Instance.OnBidError += OnBidError;
		SocketServerLink.Instance.OnBidOutbid += OnBidsUpdate;

		SocketServerLink.Instance.OnTournamentInfoOk += OnTournamentInfoOk;

		betButton.GetComponent<tk2dUIItem>().OnClick += OnBidUp;
		betMaxButton.GetComponent<tk2dUIItem>().OnClick += OnBidMaxUp;

		checkInButton.GetComponent<tk2dUIItem>().OnClick += OnCheckIn;

		InitMaps();
		if (type == SniperArena.BattleMode.SquadWar) {
			SocketServerLink.Instance.WarGetBids();
		}
		// Tournament info is requested only when the user belongs to a squad.
		if (type == SniperArena.BattleMode.SquadTournament && SAUser.squad_id != 0) {
			SocketServerLink.Instance.TournamentGetInfo();
		}
		if (type == SniperArena.BattleMode.SquadTournament) {
			StartCoroutine("DownloadTournamentIcon");
			StartCoroutine("DownloadTerritoryIcon");
		}
	}

	void OnEnable()
	{
		// Only squad modes run the Tick polling loop; OnDisable stops it by the same name.
		if (type == SniperArena.BattleMode.SquadWar || type == SniperArena.BattleMode.SquadTournament) {
			StartCoroutine("Tick");
			Debug.Log("MMS Enable");
		}
	}

	void OnDisable()
	{
		if (type == SniperArena.BattleMode.SquadWar || type == SniperArena.BattleMode.SquadTournament) {
			StopCoroutine("Tick");
			Debug.Log("MMS Disable");
		}
	}

	void OnDestroy()
	{
		SocketServerLink.Instance.OnBidsUpdate -= OnBidsUpdate;
		SocketServerLink.Instance.OnBidOk -= OnBidsUpdate;
		SocketServerLink.Instance.OnBidError -= OnBidError;
		SocketServerLink.Instance.OnBidOutbid -= OnBidsUpdate;

		SocketServerLink.Instance.OnTournamentInfoOk -= OnTournamentInfoOk;
	}

	/// <summary>
	/// Gets a texture from ServerData.map_icons when a map name is given, and otherwise from the
	/// territory entry. If the icon is not loaded yet it returns with image_ok left false, and
	/// CheckMapImages retries later. The new sprite takes e.image's parent and local position;
	/// Map08 is scaled 2.14 on both axes and other icons 2.14 by 2.55.
	/// </summary>
	void CreateMapImage(MenuMapElement e, string mapName = "", int territory_id = 0)
	{
		// Stored before the early returns so that a retry knows which icon to fetch.
		e.map_name = mapName;
		Texture2D t;
		if (mapName != String.Empty) {
			if (!ServerData.map_icons.ContainsKey(mapName)) {
				return;
			}
			t = ServerData.map_icons[mapName];
		} else {
			if (!War.territories.ContainsKey(territory_id)) {
				return;
			}
			t = War.territories[territory_id].territory_icon;
		}
		if (t != null) {
			GameObject image = tk2dSprite.CreateFromTexture (t, tk2dSpriteCollectionSize.ForTk2dCamera (), new Rect (0, 0, t.width, t.height), new Vector2 (t.width / 2, t.height / 2));
			image.transform.parent = e.image.transform.parent;
			image.transform.localPosition = e.image.transform.localPosition;
			if (mapName == "Map08") {
				image.transform.localScale = new Vector3(2.14f, 2.14f);
			} else {
				image.transform.localScale = new Vector3(2.14f, 2.55f);
			}
			image.layer = LayerMask.NameToLayer ("GUI");
			e.image_ok = true;
		}
	}

	/// <summary>
	/// Builds `elements` as two passes of templates 1..n-1 followed by template 0, so 5 templates
	/// give 10 entries. It replaces each entry with a positioned clone, destroys the templates and
	/// fills the panel for the starting card.
	/// </summary>
	void InitMaps()
	{
		if (type == SniperArena.BattleMode.SquadTournament) {
			
			// In tournament mode every card shows the Map08 icon.
			for (int i = 0; i < maps.Count; i++) {
				MenuMapElement e = maps [i].GetComponent<MenuMapElement>();
				CreateMapImage(e, "Map08");
			}

			elements = new List<Transform>();
			for (int s = 1; s <= 2; s++) {
				for (int i = 1, iLen=maps.Count; i < iLen; i++) {
					elements.Add (maps [i]);
				}
				elements.Add(maps[0]);
			}
		} else if (type == SniperArena.BattleMode.SquadWar) {
			// Template i shows territory i + 1, because territory ids used here start at 1.
			for (int i = 0; i < maps.Count; i++) {
				MenuMapElement e = maps [i].GetComponent<MenuMapElement>();
				e.nameMesh.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_WAR_" + War.territories[i + 1].name.ToString())); 
				e.territory_id = i + 1;
				CreateMapImage(e, String.Empty, e.territory_id);

				e.squadControl.text = War.territories[i + 1].owner_squad_name.ToString();
				// Days owned plus a word form that Words.GetNumEnding picks from three translated
				// variants.
				e.squadControlTime.text = War.territories[i + 1].days_owned.ToString() + " " + Words.GetNumEnding(War.territories[i + 1].days_owned, new string[] {Localization.GetTranslationForWord(Localization.GetWord("TIME_DAY")), Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS2")), Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS5"))}) + " ";
				e.income.text = War.territories[i + 1].income.ToString();
				e.prime_time = War.territories [i + 1].prime_time;
				e.min_bid = War.territories [i + 1].min_bid;
				e.attacker_squad_id = War.territories [i + 1].attacker_squad_id;
				e.lockButton.gameObject.SetActive(true);
				bool myBid = SAUser.squad_id == War.territories[i + 1].bid_squad_id;
			}	
			elements = new List<Transform>();
			for (int s = 1; s <= 2; s++) {
				for (int i = 1, iLen=maps.Count; i < iLen; i++) {
					elements.Add (maps [i]);
				}
				elements.Add(maps[0]);
			}


		} else {
			
			for (int i = 0; i < maps.Count; i++) {
				MenuMapElement e = maps [i].GetComponent<MenuMapElement>();
				CreateMapImage(e, map_order[i]);
				e.requiredStamina = ServerData.GetStaminaCost(map_order[i]);
				e.requiredLevel = ServerData.GetMinLevel(map_order[i]);
                // In modes other than DeathMatch the required level is raised to at least
                // TEAM_MIN_USER_LEVEL.
                if (type != SniperArena.BattleMode.DeathMatch) {
                    e.requiredLevel = Math.Max(e.requiredLevel, ServerData.TEAM_MIN_USER_LEVEL);
                }
			}
			
			elements = new List<Transform>();
			// Same order as the other branches, written out for exactly five templates.
			elements.Add(maps[1]);
			elements.Add(maps[2]);
			elements.Add(maps[3]);
			elements.Add(maps[4]);
			elements.Add(maps[0]);
			elements.Add(maps[1]);
			elements.Add(maps[2]);
			elements.Add(maps[3]);
			elements.Add(maps[4]);
			elements.Add(maps[0]);
		}
		for (int i = 0, iLen = elements.Count; i < iLen; i ++)
		{
			elements[i] = (Transform)Instantiate(elements[i]);
			// "(Clone)" is stripped so that names can be compared with `firstmapname`.
			elements[i].name = elements[i].name.Replace("(Clone)", string.Empty);
			elements[i].parent = mapsParent;
			// Cards are stacked downward from the top. With a spacing of 200 and 5 templates, i=0
			// sits at 800, i=1 at 600, and i=9 at -1000.
			elements[i].localPosition = new Vector3(maps[0].localPosition.x, i * mapsoffest_y * -1 + mapsoffest_y * (maps.Count - 1), maps[0].localPosition.z);
			if (elements[i].name == firstmapname && centerPose == 0) {
				centerPose = i;
			}
		}
		// Cached so that PoseChange and SetupScales loop over a fixed count.
		elementscount = elements.Count;

		for (int i = 0, iLen = maps.Count; i < iLen; i ++)
		{
			Destroy(maps[i].gameObject);
		}
		maps.Clear();

		state = States.idle;

		if (type == SniperArena.BattleMode.DeathMatch) {
			SetDailyQuests();
		} else if (type == SniperArena.BattleMode.SquadWar) {
			SetWarBid();
		} else if (type == SniperArena.BattleMode.SquadTournament) {
			SetRegistration();
		}
	}

	/// <summary>
	/// Runs every Update and retries icons that were not loaded when a card was built; a
	/// territory_id above 0 chooses the territory icon path.
	/// </summary>
	void CheckMapImages()
	{
		for (int i = 0; i < elements.Count; i ++)
		{
			MenuMapElement e = elements [i].GetComponent<MenuMapElement>();
			if (!e.image_ok) {
				if (e.territory_id > 0) {
					CreateMapImage (e, string.Empty, e.territory_id);
				} else {
					CreateMapImage(e, e.map_name);
				}
			}
		}
	}
	
	void Update()
	{
		// The offset applied here is the one MoveMaps set in the previous frame, so each change
		// appears one frame later.
		CheckMapImages ();

		GA.LogScreen("Map Select");
		mapsParent.localPosition = new Vector3(mapsParent.localPosition.x, offset, mapsParent.localPosition.z);
		SetupScales();
		// The tournament list is positioned and scaled but never scrolls.
		if (type != SniperArena.BattleMode.SquadTournament) {
			MoveMaps();
		}
	}

	void MoveMaps()
	{
		// Once the rounded offset moves a full spacing from `oldoffset`, the list rotates and
		// `oldoffset` snaps to the crossed boundary. With spacing 200: offset 205 gives
		// floor(1.025)*200 = 200, and offset -203 gives ceil(-1.015)*200 = -200.
		if (Mathf.Abs(Mathf.RoundToInt(offset) - oldoffset) >= mapsoffest_y) 
		{
			if (offset - oldoffset > 0) {
				PoseChange();
				oldoffset = Mathf.Floor(Mathf.RoundToInt(offset) / mapsoffest_y) * mapsoffest_y;
			} else {
				PoseChange();
				oldoffset = Mathf.Ceil(Mathf.RoundToInt(offset) / mapsoffest_y) * mapsoffest_y;
			}
		}

		if (state == States.gotoelement)
		{
			int nearestelementid = -1;
			float elementdistance = 999999f;
			// Finds the card nearest `center` by world x/y distance; because of <=, a tie goes to
			// the later index.
			foreach (var element in elements)
			{
				float len = Vector2.Distance(new Vector2(element.position.x, element.position.y), new Vector2(center.position.x, center.position.y));
				if (len <= elementdistance)
				{
					elementdistance = len;
					nearestelementid = elements.IndexOf(element);
				}
			}
			if (nearestelementid == -1)
			{
				state = States.idle;
				if (SniperArena.APP_DEBUGMODE)
					Debug.LogWarning("Map not found in elements");
			}

			if (elementdistance == 999999f)
			{
				offset = oldoffset;
				state = States.idle;
			}

			// When the nearest card is off centre, the target lies one spacing plus 10 beyond
			// `oldoffset`, so the boundary check above fires and rotates the list; otherwise it
			// eases back to `oldoffset`.
			if (nearestelementid < centerPose)
			{
				offset = Mathf.SmoothDamp(offset, oldoffset - mapsoffest_y - 10f, ref velo, speedtothesameelement * Time.deltaTime);
			}
			else if (nearestelementid > centerPose)
			{
				offset = Mathf.SmoothDamp(offset, oldoffset + mapsoffest_y + 10f, ref velo, speedtothesameelement * Time.deltaTime);

			}
			else
			{
				offset = Mathf.SmoothDamp(offset, oldoffset, ref velo, speedtothesameelement * Time.deltaTime);
			}
			// Within 10 units of the target, the offset snaps exactly and motion stops.
			if (Mathf.Abs(Mathf.Abs(offset) - Mathf.Abs(oldoffset)) <= 10f)
			{
				offset = oldoffset;
				state = States.idle;
			}
		}

		// While dragging, the per-frame pointer movement (current minus previous position) is
		// multiplied by `sensitivity`, the fixed 2.2 factor and the screen factor to give `input`.
		if (scrollFingerId != -1)
		{
			lastplayedid = -1;
			state = States.moving;
			if (SniperArena.inputType == SniperArena.InputType.mouse)
			{
				Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				SetAddSensetivityViaScreen();
				if (positionTouchOnScreen != Vector2.zero)
				{
					deltaPosition = positionTouchOnScreen - mousePos;
					deltaPosition.x *= -1;
					deltaPosition.y *= -1;
					input.x = deltaPosition.x * sensitivity.x * addSensitivity.x * addSensitivityViaScreen.x;
					input.y = deltaPosition.y * sensitivity.y * addSensitivity.y * addSensitivityViaScreen.y;
				}
				positionTouchOnScreen = mousePos;
			}
			else
				if (SniperArena.inputType == SniperArena.InputType.mobile)
			{
				// Looks up the touch with the saved finger id; if it is absent, the touch from the
				// previous frame is reused.
				foreach (Touch touch in Input.touches)
				{
					if (scrollFingerId == touch.fingerId)
					{
						scrollTouchUnity = touch;
						break;
					}
				}
				SetAddSensetivityViaScreen();
				if (positionTouchOnScreen != Vector2.zero)
				{
					deltaPosition = positionTouchOnScreen - scrollTouchUnity.position;
					deltaPosition.x *= -1;
					deltaPosition.y *= -1;
					input.x = deltaPosition.x * sensitivity.x * addSensitivity.x * addSensitivityViaScreen.x;
					input.y = deltaPosition.y * sensitivity.y * addSensitivity.y * addSensitivityViaScreen.y;
				}
				positionTouchOnScreen = scrollTouchUnity.position;
			}
		}
		else
			if (state != States.idle)
		{
			// On release, the pointer sample and input are cleared so the next drag starts fresh,
			// and snapping begins.
			positionTouchOnScreen = Vector2.zero;
			input.x = 0;
			input.y = 0;
			state = States.gotoelement;
		}

		// Steps larger than spacing/1.25 are dropped, e.g. anything above 160 when the spacing is
		// 200.
		if (Mathf.Abs(input.y) > mapsoffest_y/1.25f)
		{
			input.y = 0;
		}

		if (type != SniperArena.BattleMode.SquadWar && lastplayedid != -1)
		{
			// Scrolling to the last played map replaces drag input; the target is `lastplayedid`
			// spacings.
			float targetOffset = mapsoffest_y * lastplayedid;
			offset = Mathf.SmoothDamp (offset, targetOffset, ref velo2, speedtothesameelement * Time.deltaTime);
		} else {
			offset += input.y;
		}

	}

	/// <summary>
	/// When offset rose, the top card moves down by spacing × count and the list rotates left;
	/// otherwise the bottom card moves up and the list rotates right. With 10 cards and a spacing
	/// of 200, a card at 800 moves to -1200, just below the last one at -1000.
	/// </summary>
	void PoseChange()
	{
		Transform tempobject;
		if (offset - oldoffset > 0)
		{
			elements[0].localPosition = new Vector3(elements[0].localPosition.x, elements[0].localPosition.y - mapsoffest_y * elementscount, elements[0].localPosition.z);
			tempobject = elements[0];
			for (int i = 0; i < elementscount - 1; i++)
			{
				elements[i] = elements[i + 1];
			}
			elements[elementscount-1] = tempobject;
		}
		else
		{
			elements[elementscount-1].localPosition = new Vector3(elements[elementscount-1].localPosition.x, elements[elementscount-1].localPosition.y + mapsoffest_y * elementscount, elements[elementscount-1].localPosition.z);
			tempobject = elements[elementscount - 1];
			for (int i = elementscount - 1; i > 0; i--)
			{
				elements[i] = elements[i - 1];
			}
			elements[0] = tempobject;
		}

		// The centred card changed, so the mode's panel is refreshed.
		if (type == SniperArena.BattleMode.DeathMatch) {
			SetDailyQuests();
		} else if (type == SniperArena.BattleMode.SquadWar) {
			SetWarBid();
		} else if (type == SniperArena.BattleMode.SquadTournament) {
			SetRegistration();
		}
	}

	void OnCheckIn ()
	{
		if (type == SniperArena.BattleMode.SquadTournament) {
			SocketServerLink.Instance.TournamentRegister (match_time);
		}
	}

	void OnTournamentInfoOk ()
	{
		if (type == SniperArena.BattleMode.SquadTournament) {
			SetRegistration();
		}
    }

	/// <summary>
	/// Picks the next HHMM entry of tournament_schedule from the server-adjusted UTC time, shows
	/// the check-in button when allowed, and sets the status message. At 14:20 with [1400, 1430,
	/// 1600], 1400 fails (0/20 is not &gt; 1) and 1430 passes (30/20 = 1.5).
	/// </summary>
	private void SetRegistration()
	{
		long now_msec = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
		// Only the time of day is read. The Unix epoch is a whole number of days after DateTime's
		// zero, so hour, minute and second are correct.
		DateTime now = new DateTime(now_msec * System.TimeSpan.TicksPerMillisecond, System.DateTimeKind.Utc);
		int hourNow = now.Hour;
		int minuteNow = now.Minute;
		int secondNow = now.Second;

		match_time = 0;
		foreach (int tournament_start in ServerData.tournament_schedule) {
			int start_hour = tournament_start / 100;
			int start_minute = tournament_start % 100;
			if ((float)start_hour / (float)hourNow == 1f && (float)start_minute / (float)minuteNow > 1f) {
				match_time = tournament_start;
				break;
			}
			if ((float)start_hour / (float)hourNow > 1f) {
				match_time = tournament_start;
				break;
			}
		}
		// If no later start is found today, the first entry of the schedule is used.
		if (match_time == 0 && ServerData.tournament_schedule.Count > 0) {
			match_time = ServerData.tournament_schedule[0];
		}

		SquadMember my = SAUser.squad_id != 0 ? SAUser.squad.FindMember((int)SAUser.USER_DB_ID) : null;
		// Visible only to a squad member whose status reaches TERRITORY_WAR_MIN_STATUS, while the
		// season is running, the squad is not registered and no instance exists.
		checkInButton.SetActive( my != null && my.status >= ServerData.TERRITORY_WAR_MIN_STATUS &&  
					(SAUser.squad_id != 0 && Tournament.instance_id == 0 && Tournament.registration == 0 && Tournament.season_end != 0));

        // The checks run in priority order and the first match sets the message: no squad, no
        // season, not joined, joined and waiting, then battle ended or begun.
        if (SAUser.squad_id == 0) {
			checkInMessage.text = Localization.GetTranslationForWord(Localization.GetWord("NO_TOURNAMENT"));
			checkInMatchTime.text = String.Empty;
			return;
		}
		if (Tournament.season_end == 0) {
			checkInMessage.text = String.Empty;
			checkInMatchTime.text = String.Empty;
			return;
		}
		if (Tournament.registration == 0) {
			checkInMessage.text = Localization.GetTranslationForWord(Localization.GetWord("NOT_JOINED_TOURNAMENT"));
            checkInMatchTime.text = String.Empty;
			return;
		}
		if (Tournament.registration > 0 && Tournament.instance_id == 0) {
			checkInMessage.text = Localization.GetTranslationForWord(Localization.GetWord("JOINED_TOURNAMENT"));
			checkInMatchTime.text = String.Empty;
			return;
		}
		if (Tournament.registration > 0 && Tournament.instance_id != 0) {
			if (Tournament.winner > 0) {
				checkInMessage.text = Localization.GetTranslationForWord(Localization.GetWord("BATTLE_ENDED"));
				checkInMatchTime.text = String.Empty;
			} else {
				checkInMessage.text = Localization.GetTranslationForWord(Localization.GetWord("BATTLE_BEGUN"));
				checkInMatchTime.text = String.Empty;
			}
		}
	}

	/// <summary>
	/// Needs more than 12 cards. It shows the centred territory's minimum bid and bid_up, shows the
	/// play button when an attacker exists and the lock otherwise, and names the holder or the
	/// leading bidder.
	/// </summary>
	public void SetWarBid()
	{
		if (elements.Count <= 12) {
			return;
		}
		MenuMapElement [] element = elements[elements.Count / 2 - 1].GetComponentsInChildren<MenuMapElement>();
		if (element.Length <= 0) {
			return;
		}
		warBet.text = element[0].min_bid.ToString();
		warMaxBet.text = War.territories[element[0].territory_id].bid_up.ToString();
		if (element[0].territory_id > 0) {
			int attacker = War.territories[element[0].territory_id].attacker_squad_id;
			int owner = War.territories[element[0].territory_id].owner_squad_id;
			element[0].playButton.gameObject.SetActive(attacker != 0);
			element[0].lockButton.gameObject.SetActive(attacker == 0);
			attack_hold.text = Localization.GetTranslationForWord(Localization.GetWord("ATTACK_HOLD"));
			int winner = War.territories[element[0].territory_id].bid_squad_id;
			// An existing attacker takes priority, then having no squad, no bids, the user's own
			// squad leading, and finally another squad's name.
			if (attacker != 0) {
				attack_hold.text = Localization.GetTranslationForWord(Localization.GetWord("HOLDS_ATTACK"));
				bid_squad.text = War.territories[element[0].territory_id].attacker_squad_name;
			} else if (SAUser.squad_id == 0) {
				attack_hold.text = Localization.GetTranslationForWord(Localization.GetWord("NO_SQUAD_WAR"));
				bid_squad.text = String.Empty;
			} else if (winner == 0) {
				bid_squad.text = Localization.GetTranslationForWord(Localization.GetWord("NO_ONE"));
			} else if (SAUser.squad_id == winner) {
				bid_squad.text = Localization.GetTranslationForWord(Localization.GetWord("YOUR_SQUAD"));
			} else {
				bid_squad.text = War.territories[element[0].territory_id].bid_squad_name;
			}
			SquadMember me = SAUser.squad_id != 0 ? SAUser.squad.FindMember((int)SAUser.USER_DB_ID) : null;
			// Max-bid is offered only to members with enough status, when there is no attacker,
			// when their squad is not the leader and when it is not allied with the owner.
			betMaxButton.SetActive( me != null && me.status >= ServerData.TERRITORY_WAR_MIN_STATUS &&  
					(SAUser.squad_id != winner && attacker == 0 && SAUser.squad_id != 0 && !SAUser.squad.IsInAllianceWith(owner)));
		}
	}

	/// <summary>
	/// Hides every quest widget, then shows the active quest for the centred card's map, or Map04
	/// when that card has no LoadGameButton. If there is no quest, the header reports whether every
	/// map or only this map has finished its tasks.
	/// </summary>
	public void SetDailyQuests()
	{
		questHeader.gameObject.SetActive(false);
		questDescription.gameObject.SetActive(false);
		questRewardGroup.gameObject.SetActive(false);
		questProgress.gameObject.SetActive(false);

		if (elements.Count <= 4) {
			return;
		}
		LoadGameButton [] element = elements[elements.Count / 2 - 1].GetComponentsInChildren<LoadGameButton>();
		DailyQuest q;
		if (element.Length > 0) {
			string map = element[0].map.ToString();
			q = ServerData.GetActiveQuestForMap(map);
			if (lastplayedid != -1) {
				// Each pair matches an index of map_order, so scrolling to the last played map
				// stops once that map is centred.
				if ( (lastplayedid == 1 && map == "Map01") 
					|| (lastplayedid == 4 && map == "Map02") 
					|| (lastplayedid == 3 && map == "Map03") 
					|| (lastplayedid == 0 && map == "Map04") 
					|| (lastplayedid == 2 && map == "Map05") 
				){
					lastplayedid = -1;
				}
			}
		} else {
			q = ServerData.GetActiveQuestForMap("Map04");
		}
		questHeader.gameObject.SetActive(true);
		if (q != null) {
			questHeader.text = Localization.GetTranslationForWord(Localization.GetWord("CHALLENGE_OF_THE_DAY"));
			questDescription.gameObject.SetActive(true);
			questRewardGroup.gameObject.SetActive(true);
			questDescription.text = q.name + "   " + q.progress + "/" + q.amount;
			// The reward widget is the child of `questRewardGroup` named after the reward type.
			questRewardGroup.FindChild(q.reward_type).GetComponent<RewardPair>().Show(q.reward_amount);
		}  else {
			DailyQuest qMap1 = ServerData.GetActiveQuestForMap("Map01");
			DailyQuest qMap2 = ServerData.GetActiveQuestForMap("Map02");
			DailyQuest qMap3 = ServerData.GetActiveQuestForMap("Map03");
			DailyQuest qMap4 = ServerData.GetActiveQuestForMap("Map04");
			DailyQuest qMap5 = ServerData.GetActiveQuestForMap("Map05");
			if (qMap1 == null && qMap2 == null && qMap3 == null && qMap4 == null && qMap5 == null) {
				questHeader.text = Localization.GetTranslationForWord(Localization.GetWord("DAILY_ALL_TASKS_COMPLETE"));
			} else {
				questHeader.text = Localization.GetTranslationForWord(Localization.GetWord("DAILY_MAP_TASKS_COMPLETE_HEADER"));
				questDescription.gameObject.SetActive(true);
				questDescription.text = Localization.GetTranslationForWord(Localization.GetWord("DAILY_MAP_TASKS_COMPLETE"));
			}
			
		}
	}

	/// <summary>
	/// Uses the distance from `center` in spacings (0 to 1): scale goes from 1 at the centre to
	/// notselectedscale one spacing away, e.g. 0.9 at half a spacing when that scale is 0.8. Both
	/// axes use the x difference, and the overlay's alpha rises with the distance.
	/// </summary>
	void SetupScales()
	{
		Vector2 notselectedscaledifference = new Vector2(1f - notselectedscale.x, 1f - notselectedscale.y);
		for (int i = 0; i < elementscount; i++)
		{
			float percentoffsetfromcenter = GetPercentOffsetFromCenter(elements[i]);
			elements[i].localScale = new Vector3(1f - notselectedscaledifference.x * percentoffsetfromcenter, 1f - notselectedscaledifference.x * percentoffsetfromcenter, elements[i].localScale.z);
			elements[i].GetComponent<MenuMapElement>().darkerFull.color = new Color(selectedcolor.r, selectedcolor.g, selectedcolor.b, notselectedcolor.a * percentoffsetfromcenter);
		}
	}

	float GetPercentOffsetFromCenter(Transform element)
	{
		float percent = Vector2.Distance(new Vector2(element.position.x, element.position.y), new Vector2(center.position.x, center.position.y)) /  mapsoffest_y;
		if (percent > 1f)
			percent = 1f;
		if (percent < 0f)
			percent = 0f;
		return percent;
	}

	/// <summary>
	/// Same distance in spacings, but with a floor of 0.75 and no upper limit.
	/// </summary>
	float GetPercentOffsetFromCenterForEasyGoto(Transform element)
	{
		float percent = Vector2.Distance(new Vector2(element.position.x, element.position.y), new Vector2(center.position.x, center.position.y))/ mapsoffest_y;
		if (percent < 0.75f)
			percent = 0.75f;
		return percent;
	}

	/// <summary>
	/// The factor is 1 at 800×400 or smaller and falls linearly to 0 at 2560×1600, then is clamped
	/// to at least 0.39. Width 1680 gives (1680-2560)/(800-2560) = 0.5.
	/// </summary>
	public void SetAddSensetivityViaScreen()
	{
		addSensitivityViaScreen.x = (screenSize.x - maxScreenSize.x) / (minScreenSize.x - maxScreenSize.x);
		addSensitivityViaScreen.y = (screenSize.y - maxScreenSize.y) / (minScreenSize.y - maxScreenSize.y);
		if (addSensitivityViaScreen.x > 1)
			addSensitivityViaScreen.x = 1;
		if (addSensitivityViaScreen.y > 1)
			addSensitivityViaScreen.y = 1;
		if (addSensitivityViaScreen.x < addToAddSensitivityViaScreen.x)
			addSensitivityViaScreen.x = addToAddSensitivityViaScreen.x;
		if (addSensitivityViaScreen.y < addToAddSensitivityViaScreen.y)
			addSensitivityViaScreen.y = addToAddSensitivityViaScreen.y;
	}

	/// <summary>
	/// Handles one map_order entry per run. It downloads the icon if missing, waits while the
	/// downloader is busy, then starts itself again for the next entry until the array is done.
	/// </summary>
	private IEnumerator DownloadMapIcon()
	{
		if (map_icon < map_order.Length) {
			map_icon++;
			string map_name = map_order[map_icon - 1];
			if (!ServerData.map_icons.ContainsKey(map_name)) {
				MapIconDownloader.Instance.Download(map_name);
				while(MapIconDownloader.Instance.IsLoading()) {
					yield return new WaitForSeconds(0.03f);
				}
			}
			StartCoroutine("DownloadMapIcon");
		}
	}

	/// <summary>
	/// Gets the Map08 icon first, then starts the map icon chain.
	/// </summary>
	private IEnumerator DownloadTournamentIcon()
	{
		if (!ServerData.map_icons.ContainsKey("Map08")) {
			MapIconDownloader.Instance.Download("Map08");
			while(MapIconDownloader.Instance.IsLoading()) {
				yield return new WaitForSeconds(0.03f);
			}
		}
		StartCoroutine("DownloadMapIcon");
	}

	/// <summary>
	/// Goes through territory ids 1 to 12 one at a time, downloading only icons that are still
	/// null.
	/// </summary>
	private IEnumerator DownloadTerritoryIcon()
	{
		if (territory_icon < 12) {
			territory_icon++;
			WarTerritory t = War.territories[territory_icon];
			if (t.territory_icon == null) {
				TerritoryIconDownloader.Instance.Download(t);
				while(TerritoryIconDownloader.Instance.IsLoading()) {
					yield return new WaitForSeconds(0.03f);
				}
			}
			StartCoroutine("DownloadTerritoryIcon");
		}
	}

	/// <summary>
	/// Reads the server-adjusted time, and at second 1 (with a squad) requests war bids or
	/// tournament info. It then waits one second and starts a new Tick, so the server is polled
	/// about once a minute.
	/// </summary>
	IEnumerator Tick ()
	{
		long now_msec = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
		DateTime now = new DateTime(now_msec * System.TimeSpan.TicksPerMillisecond, System.DateTimeKind.Utc);
		int hourNow = now.Hour;
		int minuteNow = now.Minute;
		int secondNow = now.Second;
		
		if (secondNow == 1 && SAUser.squad_id != 0) {
			hourNow = now.Hour;
		}
		minuteNow = now.Minute;
		secondNow = now.Second;
		if (secondNow == 1 && SAUser.squad_id != 0) { 
			if (type == SniperArena.BattleMode.SquadWar) {
				SocketServerLink.Instance.WarGetBids();
			}
			if (type == SniperArena.BattleMode.SquadTournament) {
				SocketServerLink.Instance.TournamentGetInfo();
			}
		} 

		yield return new WaitForSeconds(1f);
		StartCoroutine("Tick");
	}
}
