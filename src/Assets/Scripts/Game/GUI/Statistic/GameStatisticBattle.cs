/*
 * Builds and runs the battle scoreboard. Start creates one row per player slot under
 * statisticMeshes, plus either a single header (battle_mode 0) or blue and red team headers, and a
 * paints object below the rows. Update refreshes the rows every updaterate seconds through
 * UpdateMeshes, which sorts PlayerBattleStats and lays the rows out from top to bottom, giving the
 * killer's row extra height. ShowEndGameStatistic slides the HUD anchors away, uncovers the table
 * by shrinking a mask, and starts the vote countdown; ResetStatistic puts everything back. Respawn
 * countdown, paid force respawn and stamina-priced replay report to the owner through the
 * OnEventDgt callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStatisticBattle : MonoBehaviour {

	/// <summary>
	/// Callbacks to the owner. Each is null-checked before it is raised, so leaving one unassigned
	/// is harmless.
	/// </summary>
	public delegate void OnEventDgt();
	public OnEventDgt OnExitButtonClick;
	public OnEventDgt OnRespawnTimerEnd;
	public OnEventDgt OnVoteTimerEnd;
	public OnEventDgt OnReplayClickEvent;
	private const int ROW_HEIGHT = 110;
	/// <summary>
	/// The killer's row needs 70 more units than a normal row to fit its weapon and tuning line.
	/// </summary>
	private const int ROW_HEIGHT_KILLER = 110+70;
	
	public Color standarttextcolor = new Color(0.6f, 0.6f, 0.6f, 1);
	public Color whitetextcolor = new Color(1, 1, 1, 1);
	public Color yellowColor;
	public Color myselftextcolor = new Color(1, 0.6f, 0, 1);
	/// <summary>
	/// Team row and header backgrounds are semi-transparent: alpha 0.6.
	/// </summary>
	private Color color_blue = new Color(0, 0.12f, 0.27f, 0.6f);
	private Color color_red = new Color(0.23f, 0, 0, 0.6f);
	public string namemyself;
	
	public GameObject statisticMeshes;
	public GameObject replayMeshes;
	public tk2dUIMask statisticmask;
	
	public bool testEndGame = false;
	public float endguihidetime = 0.5f;
	public float endmaskhidetime = 0.5f;
	
	/// <summary>
	/// SmoothDamp velocities, one per end-game camera anchor. AnimateEndGameStatistic sizes them to
	/// match cameraanchorsforendgame.
	/// </summary>
	private float[] veloarrX;
	private float[] veloarrY;
	
	public tk2dCameraAnchor[] cameraanchorsforendgame;
	private float velomask;
	
	public GameScopeControl scopecontrol;
	
	private Object bs_row;
	
	private BS_HeaderSingle bs_single_header;
	private GameObject[] bs_rows;
	private GameObject[] bs_team_headers;
	private GameObject bs_paints;
	
	/// <summary>
	/// Y of the first row. Start computes it, and UpdateMeshes restarts its layout from it on every
	/// refresh.
	/// </summary>
	private int bs_base_offset;
	/// <summary>
	/// With updaterate these throttle Update's refreshes to about five per second.
	/// </summary>
	private float oldupdatetime;
	private float updaterate = 0.2f;
	
	public GameObject respawnblock;
	public int respawncost = 1;
	/// <summary>
	/// respawntimer is the starting value and respawntimer_ the copy that counts down and is
	/// displayed; votetimer and votetimer_ pair the same way.
	/// </summary>
	public int respawntimer;
	public int respawntimer_;
	public tk2dTextMesh respawntimerMesh;
	public int votetimer;
	public int votetimer_;
	public tk2dTextMesh votetimerMesh;
	public tk2dUIItem forcerespawnbutton;
	public tk2dUIItem forcerespawnbuttonUnactive;
	public tk2dUIItem showButton;
	public tk2dUIItem exitButton;
	public tk2dUIItem replayButton;
	public tk2dUIItem facebookButton;
	public tk2dUIItem menuButton;
	public TransformTimerRotate replayRotate;
	public GameObject[] hideitems;
	
	private float winshowvelo;
	public float winshowtime = 0.25f;
	
	public bool testreplyaction = false;
	public GameObject energyMeshes;
	public float energyyoffset = 50;
	public float hidereplaytime = 0.5f;
	/// <summary>
	/// SmoothDamp velocities for the phases of AnimateAcceptReplay. hidereplayvelo is zeroed
	/// between phases because it is reused.
	/// </summary>
	private float hidereplayvelo = 0;
	private float energyposvelo;
	private float hidereplayvelo2 = 0;
	
	public float selectedheight = 180;
	public float baseheight = 110;
	[Range(-1, 7)]
	public int killer = -1;
	private int oldkiller;
	public tk2dTextMesh replayText;
	private EnergyDialog energyDialog;
	public GameObject energyDialogPrefab;
	public GameObject confirmDialogPrefab;
	
	public tk2dTextMesh respawnCostMesh;
	public tk2dTextMesh respawnUnactiveCostMesh;
	
	private Color colorTransparency = new Color(1.0f, 1.0f, 1.0f, 0.2f);

	private bool team_battle = SniperArena.battle_mode == 1;

	private void Start()
	{
		// The cost label starts at the inspector value; StartRespawnTimer later replaces it with
		// GetRespawnCost.
		respawnCostMesh.text = respawncost.ToString();
		respawnUnactiveCostMesh.text = respawncost.ToString();
		respawntimer = ServerData.RESPAWN_TIME;
		showButton.OnClick += OnShowClick;
		forcerespawnbutton.OnClick += ForceRespawnClick;
		oldkiller = killer;
		respawntimer_ = respawntimer;
		votetimer_ = votetimer;
		exitButton.OnClick += OnExitClick;
		replayButton.OnClick += OnReplayClick;
		facebookButton.OnClick += OnFacebookClick;
		menuButton.OnClick += OnMenuClick;
		SocketServerLink.Instance.OnStaminaUpdate += OnStaminaUpdate;
		// One row is created for the maximum player count of the loaded game, so bs_rows may
		// outnumber the players present.
		bs_row = Resources.Load("Prefabs/BS_Row");
		int l = ServerData.GetMaxPlayers(SniperArena.gametoload.ToString());
		bs_rows = new GameObject[l];
		float height = ROW_HEIGHT;
		
		for(int i = 0 ; i < l ; i ++)
		{
			bs_rows[i] = Instantiate(bs_row) as GameObject;
			bs_rows[i].transform.parent = statisticMeshes.transform;
		}
		
		// Single mode, example l = 8: offset (8-4)/2*110 = 220 for the header, then 440 for the
		// first row, with rows at 440, 330 … -330. Integer division makes l = 7 give 110.
		if(SniperArena.battle_mode == 0)
		{
			bs_base_offset = ((l - 4) / 2) * ROW_HEIGHT;
			Object h = Resources.Load("Prefabs/BS_HeaderSingle");
			GameObject header = Instantiate(h) as GameObject;
			bs_single_header = header.GetComponent<BS_HeaderSingle>();
			header.transform.parent = statisticMeshes.transform;
			header.transform.localPosition = new Vector3(0, bs_base_offset, 0);
			bs_base_offset += 220;
			height = bs_base_offset;
			
			for(int i = 0 ; i < l ; i ++)
			{
				bs_rows[i].transform.localPosition = new Vector3(0, height, 0);
				height -= ROW_HEIGHT;
			}
		}
		else
		{
			// Team mode, example l = 8: blue header at 110*5+80 = 630, blue rows at 520, 410, 300,
			// 190, red header at 80, red rows at -30 … -360. Rows are first colored by half, but
			// UpdateMeshes recolors them by each player's team.
			bs_base_offset = ROW_HEIGHT * ((l / 2) + 1) + 80;
			bs_team_headers = new GameObject[2];
			Object h = Resources.Load("Prefabs/BS_HeaderTeam");
			
			bs_team_headers[0] = Instantiate(h) as GameObject;
			bs_team_headers[0].transform.parent = statisticMeshes.transform;
			BS_HeaderTeam header = bs_team_headers[0].GetComponent<BS_HeaderTeam>();
			header.teamName.text= Localization.GetTranslationForWord(Localization.GetWord("BLUE_TEAM"));
			header.teamName.color= new Color(0, 0.73f, 1, 1);
			header.background.color = color_blue;
			bs_team_headers[0].transform.localPosition = new Vector3(0, bs_base_offset, 0);
			bs_base_offset -= ROW_HEIGHT;
			height = bs_base_offset;
			
			for(int i = 0 ; i < l / 2 ; i ++)
			{
				bs_rows[i].transform.localPosition = new Vector3(0, height, 0);
				BS_Row row = bs_rows[i].GetComponent<BS_Row>();
				row.Bg.color = color_blue;
				height -= ROW_HEIGHT;
			}

			bs_team_headers[1] = Instantiate(h) as GameObject;
			bs_team_headers[1].transform.parent = statisticMeshes.transform;
			header = bs_team_headers[1].GetComponent<BS_HeaderTeam>();
			header.teamName.text= Localization.GetTranslationForWord(Localization.GetWord("RED_TEAM"));
			header.teamName.color= new Color(1, 0, 0, 1);
			header.background.color = color_red;
			bs_team_headers[1].transform.localPosition = new Vector3(0, height, 0);
			height -= ROW_HEIGHT;
			
			for(int i = l / 2 ; i < l ; i ++)
			{
				bs_rows[i].transform.localPosition = new Vector3(0, height, 0);
				BS_Row row = bs_rows[i].GetComponent<BS_Row>();
				row.Bg.color = color_red;
				height -= ROW_HEIGHT;
			}
		}
		
		Object p = Resources.Load("Prefabs/BS_Paints");
		bs_paints = Instantiate(p) as GameObject;
		bs_paints.transform.parent = statisticMeshes.transform;
		// The paints sit 55 below the spot after the last row: -525 in the team example. They stay
		// hidden until ShowEndGameStatistic.
		bs_paints.transform.localPosition = new Vector3(0, height - 55, 0);

		bs_paints.SetActive(false);

		PlayerBattleStats.ResetKiller();
	}
	
	/// <summary>
	/// Exit goes through a confirmation. Only its yes button leads on to OnConfirmExit.
	/// </summary>
	private void OnExitClick()
	{
		ConfirmDialog confirmDialog = ConfirmDialog.CreateConfirmDialog(Localization.GetTranslationForWord(Localization.GetWord("CONFIRM_DIALOG_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("CONFIRM_EXIT_BATTLE")), confirmDialogPrefab);
		confirmDialog.yesbutton.OnClick += OnConfirmExit;
		confirmDialog.Show();
		
		Sounds.gameMenu.PlaySound("click_button");
	}
	
	private void OnConfirmExit()
	{
		// No reference to the dialog is kept, so the open one is found by type before it is
		// hidden.
		ConfirmDialog confirmDialog = FindObjectOfType(typeof(ConfirmDialog)) as ConfirmDialog;
		if(confirmDialog != null)
		{
			confirmDialog.Hide();
		}
		if(OnExitButtonClick != null)
		{
			OnExitButtonClick();
		}
		Sounds.game.PlaySound("escape_battle");
	}
	
	/// <summary>
	/// The menu button exits straight away, with no confirmation.
	/// </summary>
	private void OnMenuClick()
	{
		if(OnExitButtonClick != null)
		{
			OnExitButtonClick();
		}
		Sounds.game.PlaySound("escape_battle");
	}
	
	private void OnReplayClick()
	{
		// Replay needs enough stamina for this game's cost. Example: Value 5, cost 5 leaves 0,
		// which passes. The cost is then taken from the local stamina.
		if (Stamina.Value - ServerData.GetStaminaCost(SniperArena.gametoload.ToString()) >= 0)
		{
			Stamina.Value = Stamina.Value - ServerData.GetStaminaCost(SniperArena.gametoload.ToString());
			replayRotate.Rotate();
			// Turning off the collider stops the same player voting twice. ResetStatistic turns it
			// back on.
			replayButton.GetComponent<Collider>().enabled = false;
			menuButton.gameObject.SetActive(false);
			if(OnReplayClickEvent != null)
			{
				OnReplayClickEvent();
			}
			Sounds.game.PlaySound("replay");
		}
		else
		{
			// Every shortfall creates a new dialog, and the handlers are attached to that new
			// instance.
			CreateEnergyDialog();
			SocketServerLink.Instance.StaminaChecker();
			energyDialog.Show();
			energyDialog.waitBtn.OnClick += OnWaitClick;
			energyDialog.closeBtn.OnClick += OnWaitClick;
			energyDialog.donateBtn.OnClick += OnDonateClick;
			energyDialog.facebookBtn.OnClick += OnFacebookClickEnergy;
			Sounds.gameMenu.PlaySound("click_button");
			// The Facebook refill stays hidden while the last post is inside the FACEBOOK_STAMINA
			// window. Example: a post 100 s ago with a 3600 s window hides it.
			if(Stamina.facebooktime + ServerData.FACEBOOK_STAMINA > Util.GetUTCUnixTimeSecsLikeInt())
			{
				energyDialog.facebookBtn.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The dialog is parented to the DialogCamera's centre anchor and centred there, then shows the
	/// crystal price of a refill.
	/// </summary>
	private void CreateEnergyDialog()
	{
		GameObject obj = (GameObject)Instantiate(energyDialogPrefab);
		obj.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		obj.transform.localPosition = Vector3.zero;
		energyDialog = obj.GetComponent<EnergyDialog>();
		energyDialog.donateValueText.text = ServerData.STAMINA_RESTORE_COST.ToString();
	}
	
	private void OnWaitClick()
	{
		energyDialog.Hide();
	}
	
	private void OnDonateClick()
	{
		// Money.Pay reports whether the crystals were taken. On success stamina is filled locally
		// and OnReplayClick is retried, so the paid refill goes straight into the replay vote.
		if(Money.Pay(ServerData.STAMINA_RESTORE_COST, Money.MoneyTypes.Crystals))
		{
			SocketServerLink.Instance.StaminaDonate();
			energyDialog.SuccessRestored();
			if(energyDialog != null)
			{
				energyDialog.Hide();
			}
			Stamina.Value = Stamina.maxValue;
			Stamina.lastusingtime = Util.GetUTCUnixTimeSecsLikeInt();
			OnReplayClick();
		}
		else
		{
			MenuNotEnoughMoney.Instance.NotEnoughCrystals();
		}
	}
	
	/// <summary>
	/// Server stamina pushes overwrite the static Stamina state.
	/// </summary>
	private void OnStaminaUpdate(float value, int lastusingtime, int facebooktime)
	{
		Stamina.Value = value;
		Stamina.lastusingtime = lastusingtime;
		Stamina.facebooktime = facebooktime;
	}
	
	private void OnFacebookClick()
	{
		if(!SAFacebook.Instance.IsAuth)
		{
			return;
		}
		Sounds.gameMenu.PlaySound("share");
		SAFacebook.Instance.PostBattleScreenshot();
	}
	
	/// <summary>
	/// The post handler is attached just before posting and removes itself on its first call, so it
	/// runs once per post.
	/// </summary>
	private void OnFacebookClickEnergy()
	{
		if(!SAFacebook.Instance.IsAuth)
		{
			return;
		}
		Sounds.gameMenu.PlaySound("share");
		SAFacebook.Instance.OnPostEvent += OnFacebookPostEnergy;
		SAFacebook.Instance.PostStaminaMessage();
	}
	
	private void OnFacebookPostEnergy()
	{
		SAFacebook.Instance.OnPostEvent -= OnFacebookPostEnergy;
		// Returns early when energyDialog holds null.
		if(energyDialog == null)
		{
			return;
		}
		// Any exception here is caught and dropped. If no MenuStamina exists, for example, the
		// handler ends quietly after stamina has already been set to full.
		try
		{
			SocketServerLink.Instance.FacebookStamina();
			energyDialog.Hide();
			OnStaminaUpdate(Stamina.maxValue, Util.GetUTCUnixTimeSecsLikeInt(), Util.GetUTCUnixTimeSecsLikeInt());
			MenuStamina menustam = FindObjectOfType(typeof(MenuStamina)) as MenuStamina;
			menustam.UseStamina(0);
		}
		catch(System.Exception)
		{
		}
	}
	
	/// <summary>
	/// Returns the screen to its in-battle state after an end-game screen. The mask goes back to
	/// 1600 tall so the next reveal can shrink it again, the win mask goes to 110, the timers go to
	/// 0, and the anchor offsets go to zero.
	/// </summary>
	public void ResetStatistic()
	{
		for(int i = 0; i < bs_rows.Length; i++)
		{
			BS_Row r = bs_rows[i].GetComponent<BS_Row>();
			r.acceptIcon.SetActive(false);
			r.killerIcon.SetActive(false);
			r.cupIcon.gameObject.SetActive(false);
			r.weapon_camo_Icon.gameObject.SetActive(false);
			r.weapon_handling_Icon.gameObject.SetActive(false);
			r.helmet_camo_Icon.gameObject.SetActive(false);
			r.helmet_aero_Icon.gameObject.SetActive(false);
		}
		
		killer = -1;
		PlayerBattleStats.ResetKiller();
		bs_paints.SetActive(false);
		replayButton.GetComponent<Collider>().enabled = true;
		replayRotate.GetComponent<SpritesAlphaControl>().ApplyAlpha(1);
		energyMeshes.GetComponent<SpritesAlphaControl>().ApplyAlpha(0);
		replayText.text = Localization.GetTranslationForWord(Localization.GetWord("REPLAY_BTN"));
		facebookButton.gameObject.SetActive(true);
		menuButton.gameObject.SetActive(true);
		energyMeshes.SetActive(false);
		replayMeshes.SetActive(false);
		respawnblock.SetActive(false);
		votetimer = votetimer_ = respawntimer = respawntimer_ = 0;
		exitButton.gameObject.SetActive(true);
		statisticmask.size = new Vector2(statisticmask.size.x, 1600);
		statisticmask.Build();
		statisticmask.gameObject.SetActive(false);
		
		if(SniperArena.battle_mode == 0)
		{
			bs_single_header.titleMesh.gameObject.SetActive(true);
			bs_single_header.winmask.size = new Vector2(bs_single_header.winmask.size.x, 110);
			bs_single_header.winmask.Build();
			bs_single_header.winmask.gameObject.SetActive(true);
			bs_single_header.youwinmeshes.SetActive(false);
		}
		
		foreach(tk2dCameraAnchor cam in cameraanchorsforendgame)
		{
			cam.AnchorOffsetPixels = Vector2.zero;
		}
	}
	
	/// <summary>
	/// id indexes both bs_rows and the sorted players array, so it is a position in the current
	/// ranking, not a stable player id.
	/// </summary>
	public void ReplayVote(int id)
	{
		bs_rows[id].GetComponent<BS_Row>().acceptIcon.SetActive(true);
		if(PlayerBattleStats.players[id].username == namemyself)
		{
			// The animation runs only for the local player's own vote, matched against namemyself.
			StartCoroutine("AnimateAcceptReplay");
		}
	}

	/// <summary>
	/// Runs three phases, each hidereplaytime long: the energy fades in while rising half of
	/// energyyoffset, the replay circle fades out, then the energy fades out while rising the other
	/// half. With energyyoffset 50 the energy moves from y to y+25 to y+50. Each SmoothDamp uses
	/// the remaining time as its smoothing time, and the values are snapped to their targets
	/// afterwards.
	/// </summary>
	private IEnumerator AnimateAcceptReplay()
	{
		SpritesAlphaControl sacenergy = energyMeshes.GetComponent<SpritesAlphaControl>();
		energyMeshes.SetActive(true);
		sacenergy.ApplyAlpha(0);
		float targetenergyY = sacenergy.transform.localPosition.y + energyyoffset/2;
		float targetenergyY2 = targetenergyY + energyyoffset/2;
		
		for (float t = 0;t < hidereplaytime;t+=Time.deltaTime)	
		{
			sacenergy.alpha = Mathf.SmoothDamp(sacenergy.alpha, 1, ref hidereplayvelo2, hidereplaytime - t);
			sacenergy.transform.localPosition = new Vector3(sacenergy.transform.localPosition.x, Mathf.SmoothDamp(sacenergy.transform.localPosition.y, targetenergyY, ref energyposvelo, hidereplaytime - t), sacenergy.transform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}
		
		energyposvelo=0;
		sacenergy.alpha = 1;
		sacenergy.transform.localPosition = new Vector3(sacenergy.transform.localPosition.x, targetenergyY, sacenergy.transform.localPosition.z);
		SpritesAlphaControl saccircle = replayRotate.GetComponent<SpritesAlphaControl>();
		for (float t = 0;t < hidereplaytime;t+=Time.deltaTime)
		{
			saccircle.alpha = Mathf.SmoothDamp(saccircle.alpha, 0, ref hidereplayvelo, hidereplaytime - t);
			yield return new WaitForEndOfFrame();
		}
		saccircle.alpha = 0;
		hidereplayvelo = 0;
		for (float t = 0;t < hidereplaytime;t+=Time.deltaTime)	
		{
			sacenergy.alpha = Mathf.SmoothDamp(sacenergy.alpha, 0, ref hidereplayvelo, hidereplaytime - t);
			sacenergy.transform.localPosition = new Vector3(sacenergy.transform.localPosition.x, Mathf.SmoothDamp(sacenergy.transform.localPosition.y, targetenergyY2, ref energyposvelo, hidereplaytime - t), sacenergy.transform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Sets only the x of a tuning icon to 330 minus 110 per icon already placed, and returns the
	/// next count. The first four icons land at 330, 220, 110 and 0.
	/// </summary>
	private int SetPosition(GameObject tuning, int positionCount)
	{
		int startpos = 330 - positionCount * ROW_HEIGHT;
		positionCount += 1;
		tuning.transform.localPosition = new Vector3(startpos,tuning.transform.localPosition.y,tuning.transform.localPosition.z);
		return positionCount;
	}
	
	/// <summary>
	/// Resets the throttle clock so Update does not refresh again right after this call.
	/// </summary>
	public void ForceUpdateStatistic()
	{
		UpdateMeshes();
		oldupdatetime = Time.time;
	}
	
	public void ShowEndGameStatistic()
	{
		// Hides an open table first so the animated reveal starts from a hidden state.
		if(statisticMeshes.activeSelf)
		{
			HideStatistic();
		}
		
		StopRespawnTimer();
		PlayerBattleStats.ResetKiller();
		killer = -1;
		bs_paints.SetActive(true);
		// UI input stays off until AnimateEndGameStatistic has finished uncovering the table.
		tk2dUIManager.Instance.InputEnabled = false;
		StartCoroutine("AnimateEndGameStatistic");
		// The vote countdown starts from votetimer_. If that is 0, OnVoteTimerEnd fires at once.
		StartCoroutine("VoteTimerCoroutine");
		Sounds.game.PlaySound("battle_screen");
	}
	
	/// <summary>
	/// Switches off the boosters, then slides each anchor to the offset of its
	/// OffPositionCameraAnchor over endguihidetime, so every anchor needs that component. Next it
	/// shows the table under the mask and shrinks the mask to 0 over endmaskhidetime, which
	/// uncovers it. Input comes back on, and in single mode a win banner is revealed 0.25 s later.
	/// </summary>
	private IEnumerator AnimateEndGameStatistic()
	{
		veloarrX = new float[cameraanchorsforendgame.Length];
		veloarrY = new float[cameraanchorsforendgame.Length];
	
		GameBoosters[] boosters = FindObjectsOfType(typeof(GameBoosters)) as GameBoosters[];
		foreach(GameBoosters gb in boosters)
		{
			gb.Off();
		}
		yield return new WaitForEndOfFrame();
		for(float t = 0; t < endguihidetime; t+= Time.deltaTime)
		{
			for(int i = 0; i < cameraanchorsforendgame.Length; i++)
			{
				tk2dCameraAnchor anchor = cameraanchorsforendgame[i];
				anchor.AnchorOffsetPixels= new Vector2(
				Mathf.SmoothDamp(anchor.AnchorOffsetPixels.x, anchor.gameObject.GetComponent<OffPositionCameraAnchor>().offset.x, ref veloarrX[i], endguihidetime - t), 
				Mathf.SmoothDamp(anchor.AnchorOffsetPixels.y, anchor.gameObject.GetComponent<OffPositionCameraAnchor>().offset.y, ref veloarrY[i], endguihidetime - t));
			}

			yield return new WaitForEndOfFrame();
		}

		if(statisticMeshes.activeSelf)
		{
			HideStatistic();
		}
		yield return new WaitForEndOfFrame();
		statisticmask.gameObject.SetActive(true);
		ShowStatistic();

		if(SniperArena.battle_mode == 0)
		{
			// The win check applies only when the local device id owns the top sorted row and that
			// row has positive rank points.
			if(SAUser.DEVICE_ID == PlayerBattleStats.players[0].username)
			{
				if(PlayerBattleStats.players[0].rankpointscurrent > 0)
				{
					bs_single_header.titleMesh.gameObject.SetActive(false);
				}
				else
				{
					bs_single_header.titleMesh.gameObject.SetActive(true);
				}
			}
		}
		
		exitButton.gameObject.SetActive(false);
		replayMeshes.SetActive(true);
		Screen.lockCursor = false;
		
		// Replay is unavailable in battle modes 2 and 3 or while SocketServer.restart_t is
		// positive.
		if(SniperArena.battle_mode == 2 || SniperArena.battle_mode == 3 || SocketServer.restart_t > 0)
		{
			replayButton.gameObject.SetActive(false);
		}
		for(float t = 0; t < endmaskhidetime; t+= Time.deltaTime)
		{
			statisticmask.size = new Vector2(statisticmask.size.x, Mathf.SmoothDamp(statisticmask.size.y, 0, ref velomask, endmaskhidetime - t));
			statisticmask.Build();
			yield return new WaitForEndOfFrame();
		}
		
		statisticmask.size = new Vector2(statisticmask.size.x, 0);
		statisticmask.Build();
		tk2dUIManager.Instance.InputEnabled = true;
		yield return new WaitForSeconds(0.25f);

		if(SniperArena.battle_mode == 0)
		{
			if(SAUser.DEVICE_ID == PlayerBattleStats.players[0].username)
			{
				if(PlayerBattleStats.players[0].rankpointscurrent > 0)
				{
					bs_single_header.titleMesh.gameObject.SetActive(false);
					bs_single_header.youwinmeshes.SetActive(true);
					for(float t = 0; t < winshowtime; t+= Time.deltaTime)
					{
						bs_single_header.winmask.size = new Vector2(bs_single_header.winmask.size.x, Mathf.SmoothDamp(bs_single_header.winmask.size.y, 0, ref winshowvelo, winshowtime - t));
						bs_single_header.winmask.Build();
						yield return new WaitForEndOfFrame();
					}
					bs_single_header.winmask.size = new Vector2(bs_single_header.winmask.size.x, 0);
					bs_single_header.winmask.Build();
				}
			}
		}
	}
	
	private void UpdateKiller()
	{
		try
		{
			if(killer == -1) return;
		}	
		catch
		{
			Debug.LogWarning("Killer select oops");
		}
	}
	
	private void Update()
	{
		// Inspector test switches. Each fires once and clears itself.
		if(testreplyaction)
		{
			testreplyaction = false;
			replayButton.SimulateClick();
			ReplayVote(0);
		}
		if(testEndGame)
		{
			testEndGame = false;
			ShowEndGameStatistic();
		}
		// Tab toggles the table only for mouse input and only while UI input is on, so it does
		// nothing during the end-game animation.
		if(SniperArena.inputType == SniperArena.InputType.mouse && (Input.GetKeyDown(KeyCode.Tab)) && tk2dUIManager.Instance.InputEnabled)
		{
			OnShowClick();
		}
		
		if(Mathf.Abs(Time.time - oldupdatetime) >= updaterate)
		{
			oldupdatetime = Time.time;
			ForceUpdateStatistic();
		}
	}
	
	/// <summary>
	/// Rows follow the order after PlayerBattleStats.Sort, and heights run down from
	/// bs_base_offset. team_points is indexed by team number: 1 is blue and 2 is red.
	/// </summary>
	public void UpdateMeshes()
	{
		PlayerBattleStats.Sort();

		int[] team_points = new int[3];
		int height = bs_base_offset;
		for(int i = 0; i < PlayerBattleStats.players.Length; i++)
		{
			PlayerBattleStats pl = PlayerBattleStats.players[i];

			// A null entry keeps its row's old content and does not move the height down.
			if(pl == null){
				continue;
			}
			// Color precedence: killer white, then the local player orange, then grey.
			Color col = PlayerBattleStats.killer_id == i ? whitetextcolor : pl.myself ? myselftextcolor : standarttextcolor;
			
			BS_Row row = bs_rows[i].GetComponent<BS_Row>();
			if(SniperArena.battle_mode != 0)
			{
				row.Bg.color = (pl.team == 1) ? color_blue : color_red;
			}
			
			string tag = pl.squad_name.ToUpper();
			
			// With a squad tag the name reads "[TAG] NICK"; without one it reads just "NICK".
			if(tag != string.Empty)
			{
				row.nicknameMesh.text = "["+tag+"] " + pl.nickname.ToUpper();
			}
			else
			{
				row.nicknameMesh.text = pl.nickname.ToUpper();
			}
			row.nicknameMesh.color = col;
			row.nicknameMesh.Commit();
			
			if(pl.flag > 0)
			{
				row.flagSprite.SetSprite(ServerData.flagInfo[pl.flag].name);
			}
			// Example: 7 rank points shows "007", and 5 kills below shows "05".
			row.rankpointsMesh.text = string.Format("{0:000}", pl.rankpointscurrent);
			row.rankpointsMesh.color = col;
			row.rankpointsMesh.Commit();
			team_points[pl.team] += pl.rankpointscurrent;
			row.rankpointsSprite.SetSprite(Title.GetImageName(pl.rankpointsall));
			
			Vector3 nmpos = row.nicknameMesh.gameObject.transform.localPosition;
			// With an avatar the nickname is shifted right, to -475 instead of -565, to make room
			// for the icon.
			if(pl.avatar_id >= 0)
			{
				row.avatarIcon.gameObject.SetActive(true);
				row.avatarIcon.SetSprite(Shop.avatars[pl.avatar_id].name);
				row.nicknameMesh.gameObject.transform.localPosition = new Vector3(-475, nmpos.y, nmpos.z);
			}
			else
			{
				row.avatarIcon.gameObject.SetActive(false);
				row.nicknameMesh.gameObject.transform.localPosition = new Vector3(-565, nmpos.y, nmpos.z);
			}
			row.killsMesh.text = string.Format("{0:00}", pl.kills);
			row.killsMesh.color = col;
			row.killsMesh.Commit();
			
			row.deathsMesh.text = string.Format("{0:00}", pl.deaths);
			row.deathsMesh.color = col;
			row.deathsMesh.Commit();
			
			if(pl.cups != null && pl.cups.Length > 0)
			{
				// Entries 0 and 2 of cups choose the icon. It appears only when cups[0] is
				// non-zero or cups[2] is negative. In order: one hard-coded nickname with non-zero
				// cups[2] gets Cup_3_1, veterans get a half-scale medal, negative cups[2] gets
				// Cup_3, and otherwise Cup_1, drawn translucent when cups[0] is positive.
				int cupsLeft = pl.cups[0];
				int cupsCenter = pl.cups[2];
				if(cupsLeft != 0 || cupsCenter < 0)
				{
					row.cupIcon.scale = new Vector3(1.6f, 1.6f, 1);
					if(pl.nickname == "KESTREL" && cupsCenter != 0)
					{
						row.cupIcon.SetSprite("Cup_3_1");
						row.cupIcon.color = whitetextcolor;			
					}
					else if(pl.is_veteran)
					{
						row.cupIcon.SetSprite("medal_of_epic");
						row.cupIcon.color = whitetextcolor;
						row.cupIcon.scale = new Vector3(0.5f, 0.5f, 1);
					}
					else if(cupsCenter < 0)
					{
						row.cupIcon.SetSprite("Cup_3");
						row.cupIcon.color = whitetextcolor;
					}
					else
					{
						row.cupIcon.SetSprite("Cup_1");
						if(cupsLeft > 0)
						{
							row.cupIcon.color = colorTransparency;
						}
						else
						{
							row.cupIcon.color = whitetextcolor;
						}
					}
					row.cupIcon.gameObject.SetActive(true);
				}
				else
				{
					row.cupIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				row.cupIcon.gameObject.SetActive(false);
			}
			// The killer's row switches to its expanded layout. Tuning icons appear only for
			// non-zero levels, in a fixed order, and use two-digit sprite names: camo 3 becomes
			// "cam03".
			if(PlayerBattleStats.killer_id == i)
			{
				row.killerBg.gameObject.SetActive(true);
				row.killerIcon.SetActive(true);
				row.border2.gameObject.SetActive(true);
				row.border1.gameObject.SetActive(false);
				row.Bg.gameObject.SetActive(false);
				row.info2Container.SetActive(true);
				
				int positionCount = 0;
				
				if (pl.weapon_camo > 0)
				{
					row.weapon_camo_Icon.gameObject.SetActive(true);
					row.weapon_camo_Icon.SetSprite("cam" + pl.weapon_camo.ToString("D2"));
					positionCount = SetPosition(row.weapon_camo_Icon.gameObject, positionCount);
				}
				
				if (pl.weapon_handling > 0)
				{
					row.weapon_handling_Icon.gameObject.SetActive(true);
					row.weapon_handling_Icon.SetSprite("handle" + pl.weapon_handling.ToString("D2"));
					positionCount = SetPosition(row.weapon_handling_Icon.gameObject, positionCount);
				}
				
				if (pl.helmet_camo > 0)
				{
					row.helmet_camo_Icon.gameObject.SetActive(true);
					row.helmet_camo_Icon.SetSprite("cam" + pl.helmet_camo.ToString("D2"));
					positionCount = SetPosition(row.helmet_camo_Icon.gameObject, positionCount);
				}
				
				if (pl.helmet_aero > 0)
				{
					row.helmet_aero_Icon.gameObject.SetActive(true);
					row.helmet_aero_Icon.SetSprite("aero" + pl.helmet_aero.ToString("D2"));
					positionCount = SetPosition(row.helmet_aero_Icon.gameObject, positionCount);
				}
				
				// Shows "weapon+ helmet", or just the weapon when the helmet name is empty.
				row.weaponMesh.text = pl.weaponname + (pl.helmetname != string.Empty ? "+ " + pl.helmetname : pl.helmetname);
				row.weaponMesh.gameObject.SetActive(true);
				row.transform.localPosition = new Vector3(0, height, 0);
				height -= ROW_HEIGHT_KILLER;
			}
			else
			{
				row.Bg.gameObject.SetActive(true);
				row.killerBg.gameObject.SetActive(false);
				row.killerIcon.SetActive(false);
				row.weapon_camo_Icon.gameObject.SetActive(false);
				row.weapon_handling_Icon.gameObject.SetActive(false);
				row.helmet_camo_Icon.gameObject.SetActive(false);
				row.helmet_aero_Icon.gameObject.SetActive(false);
				row.weaponMesh.gameObject.SetActive(false);
				row.border1.gameObject.SetActive(true);
				row.border2.gameObject.SetActive(false);
				row.info2Container.SetActive(false);
				row.transform.localPosition = new Vector3(0, height, 0);
				height -= ROW_HEIGHT;
			}
			
			//if team battle
			if(SniperArena.battle_mode != 0 && i == PlayerBattleStats.players.Length / 2 - 1)
			{
				// After the last row of the top half, the losing team's header goes below it and
				// the winner's header goes above the first row. Example: team_winner 1 puts red
				// below and blue on top; 2 does the reverse.
				var p = bs_team_headers[2 - PlayerBattleStats.team_winner].GetComponent<BS_HeaderTeam>();
				p.transform.localPosition = new Vector3(0, height, 0);
				p = bs_team_headers[PlayerBattleStats.team_winner - 1].GetComponent<BS_HeaderTeam>();
				p.transform.localPosition = new Vector3(0, bs_base_offset + ROW_HEIGHT, 0);
				height -= ROW_HEIGHT;
			}
		}
		
		if(SniperArena.battle_mode != 0)
		{
			// Header 0 is blue and shows team 1's points; header 1 is red and shows team 2's.
			BS_HeaderTeam header = bs_team_headers[0].GetComponent<BS_HeaderTeam>();
			header.teamRankpoints.text = team_points[1].ToString();
			header.teamRankpoints.Commit();
			
			header = bs_team_headers[1].GetComponent<BS_HeaderTeam>();
			header.teamRankpoints.text = team_points[2].ToString();
			header.teamRankpoints.Commit();
		}
	}
	
	private void OnShowClick()
	{
		if(statisticMeshes.activeSelf)
		{
			HideStatistic();
			Sounds.game.PlaySound("stats_disappear");
		}
		else
		{
			ShowStatistic();
			// Opening the table brings back the exit button that the respawn and end-game screens
			// hide.
			if(!exitButton.gameObject.activeSelf)
			{
				exitButton.gameObject.SetActive(true);
			}
			Sounds.game.PlaySound("stats_appear");
		}
	}
	
	private void ForceRespawnClick()
	{
		// The cost is recomputed at click time. After paying, the collider goes off so the same
		// respawn cannot be bought twice.
		respawncost = GetRespawnCost();
		if(Money.Pay(respawncost, Money.MoneyTypes.Crystals))
		{
			forcerespawnbutton.GetComponent<Collider>().enabled = false;
			SocketServerLink.GetServer().ForceRespawn();
			Sounds.game.PlaySound("revive_speed_up");
		}
	}
	
	/// <summary>
	/// Respawn is free when the local player's helmet aero tuning, looked up for the active helmet
	/// type, is RESPAWN or ALL_IN_ONE. Otherwise the price tier follows the weapon level: up to 4,
	/// 5 to 8, and 9 or more.
	/// </summary>
	private int GetRespawnCost()
	{
		Helmet helmet = Helmets.GetActiveHelmet();
		foreach(PlayerBattleStats PlayerStats in PlayerBattleStats.players)
		{
			if(PlayerStats != null && PlayerStats.myself == true && PlayerStats.helmet_aero != 0)
			{
				if (Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, helmet.type, PlayerStats.helmet_aero).special == "RESPAWN" ||
				    Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, helmet.type, PlayerStats.helmet_aero).special == "ALL_IN_ONE")
				{
					return 0;
				}
			}
		}
		
		int rs;
		if(AmmoLevel.WEAPONLEVEL <= 4)
		{
			rs = ServerData.RESPAWN_COST_TYPE1;
		}
		else if(AmmoLevel.WEAPONLEVEL <= 8)
		{
			rs = ServerData.RESPAWN_COST_TYPE2;
		}
		else
		{
			rs = ServerData.RESPAWN_COST_TYPE3;
		}
		return rs;
	}
	
	public void ShowStatistic()
	{
		// Scope mode is left before the table is drawn over the view.
		if(scopecontrol.InScope())
		{
			scopecontrol.OffScope();
		}
		
		// The rows are refreshed before the table becomes visible, so no stale frame is shown.
		UpdateMeshes();
		statisticMeshes.SetActive(true);
		if(killer != -1)
		{
			UpdateKiller();
		}

		for(int i = 0; i < hideitems.Length; i++)
		{
			hideitems[i].SetActive(false);
		}
	}
	
	public void HideStatistic()
	{
		statisticMeshes.SetActive(false);
		for(int i = 0; i < hideitems.Length; i++)
		{
			// SpecialButton stays hidden when the active helmet's type is 0.
			if(hideitems[i].name == "SpecialButton" && Helmets.GetActiveHelmet().type == 0) continue;
				hideitems[i].SetActive(true);
		}
	}
	
	public void StartRespawnTimer()
	{
		respawntimer = ServerData.RESPAWN_TIME;
		respawntimer_ = respawntimer;
		respawnblock.SetActive(true);
		Screen.lockCursor = false;
		exitButton.gameObject.SetActive(false);
		respawncost = GetRespawnCost();
		respawnCostMesh.text = respawncost.ToString();
		respawnUnactiveCostMesh.text = respawncost.ToString();
		// Example: 3 crystals against a cost of 5 shows the inactive button in place of the active
		// one.
		if((Money.Cry - respawncost) < 0)
		{
			forcerespawnbutton.gameObject.SetActive(false);
			forcerespawnbuttonUnactive.gameObject.SetActive(true);
		}
		else
		{
			forcerespawnbutton.gameObject.SetActive(true);
			forcerespawnbuttonUnactive.gameObject.SetActive(false);
			forcerespawnbutton.GetComponent<Collider>().enabled = true;
		}
		
		respawntimer_ = respawntimer;
		StartCoroutine("RespawnTimerCoroutine");
	}
	
	public void StopRespawnTimer()
	{
		respawnblock.SetActive(false);
		StopCoroutine("RespawnTimerCoroutine");
	}
	
	/// <summary>
	/// Each run shows the value and, once above zero, waits one second, decrements, and starts a
	/// fresh run by name. StopCoroutine by that name therefore ends the chain. With RESPAWN_TIME 5
	/// it shows 05 to 00 and raises OnRespawnTimerEnd about 5 s after starting.
	/// </summary>
	private IEnumerator RespawnTimerCoroutine()
	{
		respawntimerMesh.text = string.Format("{0:00}", respawntimer_);
		respawntimerMesh.Commit();
		if(respawntimer_ <= 0)
		{
			respawnblock.SetActive(false);
			
			if(OnRespawnTimerEnd != null)
			{
				OnRespawnTimerEnd();
			}
			yield break;
		}
		yield return new WaitForSeconds(1);
		if(respawntimer_ - 1 >= 0)
		{
			respawntimer_--;
			// In the last second both force-respawn buttons are hidden.
			if(respawntimer_ < 2)
			{
				forcerespawnbutton.gameObject.SetActive(false);
				forcerespawnbuttonUnactive.gameObject.SetActive(false);				
			}
			StartCoroutine("RespawnTimerCoroutine");
		}
	}
	
	/// <summary>
	/// Chains one-second ticks in the same way as the respawn countdown. At 1 the menu and Facebook
	/// buttons and replay clicks go away; at 0 UI input is switched off and OnVoteTimerEnd fires.
	/// </summary>
	private IEnumerator VoteTimerCoroutine()
	{
		votetimerMesh.text = string.Format("{0:00}", votetimer_);
		votetimerMesh.Commit();
		if(votetimer_ <= 0)
		{
			tk2dUIManager.Instance.InputEnabled = false;
			if(OnVoteTimerEnd != null)
			{
				OnVoteTimerEnd();
			}
			yield break;
		}
		yield return new WaitForSeconds(1);
		if(votetimer_ - 1 >= 0)
		{
			votetimer_--;
			
			if(votetimer_ <= 1)
			{
				menuButton.gameObject.SetActive(false);
				facebookButton.gameObject.SetActive(false);
			}
			
			if(votetimer_ <= 1)
			{
				replayButton.GetComponent<Collider>().enabled = false;
			}
			
			StartCoroutine("VoteTimerCoroutine");
		}
	}
	
	private void OnDestroy()
	{
		// The handler is removed from the singleton so it is no longer called after this object is
		// destroyed. Any open energy or confirm dialog is also hidden.
		SocketServerLink.Instance.OnStaminaUpdate -= OnStaminaUpdate;
		if(energyDialog != null)
		{
			energyDialog.Hide();
		}
		
		ConfirmDialog confirmDialog = FindObjectOfType(typeof(ConfirmDialog)) as ConfirmDialog;
		if(confirmDialog != null)
		{
			confirmDialog.Hide();
		}
	}
}
