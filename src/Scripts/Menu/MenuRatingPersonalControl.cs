/*
 * Drives a rating screen with several tabbed leaderboards. Start wires each tab button to a
 * handler that calls OnRatingClick, which hides every panel, shows the chosen one and recolours
 * the button labels. Optional tabs (royal week, league and region, flag, tournament) count as
 * absent when their button reference is null, and each step that touches them checks that button
 * first. On enable, UpdateRatingName fills the reward tables and league labels from ServerData and
 * SAUser; an object named "Squad" takes squad and tournament rewards instead. Update refreshes the
 * weekly and tournament countdown labels once per second.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable 114,108

public class MenuRatingPersonalControl : MonoBehaviour {
	
	/// <summary>
	/// Each panel pairs with the button of the same kind below; the panel is touched only when its
	/// button is assigned (weekrating and alltimerating are always touched).
	/// </summary>
	public MenuRatingPersonal weekrating;
	public MenuRatingPersonal weekRoyalrating;
	public MenuRatingPersonal alltimerating;
	public MenuRatingPersonal leaguerating;
	public MenuRatingPersonal regionrating;
	public MenuRatingPersonal flagrating;
	public MenuRatingPersonal TournamentRating;
	
	public tk2dUIItem weekbtn;
	public tk2dUIItem weekRoyalbtn;
	public tk2dUIItem alltimebtn;
	public tk2dUIItem leaguebtn;
	public tk2dUIItem regionbtn;
	public tk2dUIItem flagbtn;
	public tk2dUIItem TournamentBtn;
	
	public tk2dTextMesh TournamentTimer;
	public tk2dTextMesh weektimer;
	public tk2dTextMesh weekRoyaltimer;
	public tk2dTextMesh leaguetimer;
	
	/// <summary>
	/// downColor marks the label of the selected tab and releaseColor all other tab labels.
	/// </summary>
	public Color downColor;
	public Color releaseColor;
	
	public Transform border;
	public float borderX;
	public GameObject leftPos;
	public GameObject rigtPos;
	private tk2dCamera guicamera;
	
	public GameObject Content;
	public GameObject HeaderName;
	/// <summary>
	/// Holds the last whole second handled by Update, so the timer text is rebuilt at most once per
	/// second.
	/// </summary>
	private float oldtime = 0;
	
	public Vector3 posCorrection;

	public tk2dSprite regionFlag;
	public tk2dTextMesh leagueName;
	public GameObject previousLeague;
	public tk2dTextMesh previousLeagueName;
	public tk2dTextMesh previousLeagueScore;
	public GameObject nextLeague;
	public tk2dTextMesh nextLeagueName;
	public tk2dTextMesh nextLeagueScore;

	public tk2dTextMesh[] ratingPosition;
	public tk2dTextMesh[] ratingReward;
	public tk2dTextMesh[] ratingPositionRoyal;
	public tk2dTextMesh[] ratingRewardRoyal;
	public tk2dTextMesh[] ratingPositionTournament;
	public tk2dTextMesh[] ratingRewardTournament;
	
	/// <summary>
	/// Rebuilt on every UpdateRatingName call before any league score is formatted.
	/// </summary>
	System.Globalization.NumberFormatInfo numberFormatInfo;
	
	void Start () {
		guicamera = tk2dCamera.Instance;
	
		// Places the edge anchors 272 units in from the screen's right extent: with xMax 640,
		// borderX is 368, so leftPos goes to -368 + posCorrection.x and rigtPos to 368 +
		// posCorrection.y.
		borderX = guicamera.ScreenExtents.xMax - 272;

		leftPos.transform.localPosition = new Vector3( -borderX + posCorrection.x, leftPos.transform.localPosition.y, leftPos.transform.localPosition.z);
		rigtPos.transform.localPosition = new Vector3(  borderX + posCorrection.y, rigtPos.transform.localPosition.y, rigtPos.transform.localPosition.z);
		
		weekbtn.OnClick  += OnWeekClick;
		if(weekRoyalbtn != null){
			weekRoyalbtn.OnClick  += OnWeekRoyalClick;
		}
		alltimebtn.OnClick += OnAllTimeClick;		

		// The league and region tabs share one check, so regionbtn must be assigned whenever
		// leaguebtn is.
		if(leaguebtn != null){
			leaguebtn.OnClick += OnLeagueClick;
			regionbtn.OnClick += OnRegionClick;	
		}
		
		if(flagbtn != null){
			flagbtn.OnClick += OnFlagClick;	
		}
		if(TournamentBtn != null){
			TournamentBtn.OnClick += OnTournamentClick;	
		}
	}
	
	void OnEnable(){
		// Reward tables and league labels are refreshed each time the screen is enabled, so they
		// follow league changes made while it was hidden.
		if(leaguebtn != null || name == "Squad"){
			UpdateRatingName();			
		}
		// With the squad flag set, the squad screen opens on the flag panel, which also plays the
		// click sound.
		if(MenuRating.setSquad && name == "Squad"){
			OnRatingClick(flagrating, flagbtn);
		}
	}
	
	
	void OnWeekClick(){
		OnRatingClick(weekrating, weekbtn);
	}
	void OnWeekRoyalClick(){
		OnRatingClick(weekRoyalrating, weekRoyalbtn);
	}
	
	void OnAllTimeClick(){
		OnRatingClick(alltimerating, alltimebtn);
	}
	
	void OnLeagueClick(){
		OnRatingClick(leaguerating, leaguebtn);
	}
	
	void OnRegionClick(){
		OnRatingClick(regionrating, regionbtn);
	}
	
	void OnFlagClick(){
		OnRatingClick(flagrating, flagbtn);
	}
	public void SquadSearch(){
		OnRatingClick(flagrating, flagbtn);
	}
	
	public void OnTournamentClick(){
		OnRatingClick(TournamentRating, TournamentBtn);
	}
	
	/// <summary>
	/// Hides every panel first, then shows only activeRating, so one panel at most is visible after
	/// the call.
	/// </summary>
	void OnRatingClick(MenuRatingPersonal activeRating, tk2dUIItem activeBtn){
		weekrating.gameObject.SetActive(false);
		if(weekRoyalbtn != null){
			weekRoyalrating.gameObject.SetActive(false);
		}
		alltimerating.gameObject.SetActive(false);
		if(leaguebtn != null){
			leaguerating.gameObject.SetActive(false);
			regionrating.gameObject.SetActive(false);
		}
		if(flagbtn != null){
			flagrating.gameObject.SetActive(false);
		}
		if(TournamentBtn != null){
			TournamentRating.gameObject.SetActive(false);
		}
		
		// The panel is shown unless the squad flag is set and no panel was passed.
		if(!MenuRating.setSquad || activeRating != null){
			activeRating.gameObject.SetActive(true);
		}
		// All labels are reset to releaseColor before the active one is painted downColor; in the
		// other order the reset would undo the highlight.
		foreach (Transform child in weekbtn.transform) {
			tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
			
			if (btnlabel != null) {
				btnlabel.color = releaseColor;
			}
		}
		if(TournamentBtn != null){
			foreach (Transform child in TournamentBtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = releaseColor;
				}
			}
		}
		if(weekRoyalbtn != null){
			foreach (Transform child in weekRoyalbtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = releaseColor;
				}
			}
		}
		foreach (Transform child in alltimebtn.transform) {
			tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
			
			if (btnlabel != null) {
				btnlabel.color = releaseColor;
			}
		}
		if(leaguebtn != null){
			foreach (Transform child in leaguebtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = releaseColor;
				}
			}
			foreach (Transform child in regionbtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = releaseColor;
				}
			}
		}
		if(flagbtn != null){
			foreach (Transform child in flagbtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = releaseColor;
				}
			}
		}
		
		
		if(!MenuRating.setSquad || activeRating != null){
			foreach (Transform child in activeBtn.transform) {
				tk2dTextMesh btnlabel = child.GetComponent<tk2dTextMesh >();
				
				if (btnlabel != null) {
					btnlabel.color = downColor;
				}
			}
		}
		
		// Played on every call, including the automatic squad selection from OnEnable.
		Sounds.gameMenu.PlaySound("click_button");
	}
	
	public void UpdateRatingName(){
		if(regionFlag != null){
			regionFlag.SetSprite(ServerData.flagInfo[SAUser.flag_region_id].name);
		}
		// Invariant format with a space group separator and no decimals, so "n" renders 12500 as
		// "12 500".
		numberFormatInfo = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
		numberFormatInfo.NumberGroupSeparator = " ";
		numberFormatInfo.NumberDecimalDigits = 0;
		
		List<RatingReward> targetArray;
		if(name == "Squad"){
			targetArray = ServerData.squad_rewards[0];
			List<RatingReward> royalArray = ServerData.squad_rewards[1];
			List<RatingReward> tournArray = ServerData.tournament_rewards[0];
			
			var royalCount = royalArray.Count;
			// The royal count also bounds the tournament list, so tournament_rewards[0] needs at
			// least as many entries as squad_rewards[1], and each text array needs as many slots
			// as its list.
			for(int i=0; i<royalCount; i++){
				ratingPositionRoyal[i].text = royalArray[i].place.ToString();
				ratingRewardRoyal[i].text = royalArray[i].reward.ToString();
				ratingPositionTournament[i].text = tournArray[i].place.ToString();
				ratingRewardTournament[i].text = tournArray[i].reward.ToString();
			}
		}else{
			// Non-squad screens show the reward table for the player's current league index.
			targetArray = ServerData.rating_rewards[SAUser.league];
		}
		var targetArrayCount = targetArray.Count;
		for(int i=0; i<targetArrayCount; i++){
			ratingPosition[i].text = targetArray[i].place.ToString();
			ratingReward[i].text = targetArray[i].reward.ToString();
		}
		
		if(leaguebtn != null){
			// League 3 has no higher league, so the next-league block is hidden; league 0 has no
			// lower one, so the previous block is hidden. The previous score shows the threshold
			// needed to stay; the next score shows the threshold to climb. Other values leave the
			// labels unchanged.
			if(SAUser.league == 3){
				leagueName.text = Localization.GetTranslationForWord(Localization.GetWord("PREMIER_LEAGUE"));
				previousLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_1"));
				previousLeagueScore.text = ServerData.LEAGUE_3_RANKPOINTS.ToString("n", numberFormatInfo) + " <";
				nextLeague.SetActive(false);
			}else if(SAUser.league == 2){
				leagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_1"));
				previousLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_2"));
				previousLeagueScore.text = ServerData.LEAGUE_2_RANKPOINTS.ToString("n", numberFormatInfo) + " <";
				nextLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("PREMIER_LEAGUE"));
				nextLeagueScore.text = "> " + ServerData.LEAGUE_3_RANKPOINTS.ToString("n", numberFormatInfo);
			}else if(SAUser.league == 1){
				leagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_2"));
				previousLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_3"));
				previousLeagueScore.text = ServerData.LEAGUE_1_RANKPOINTS.ToString("n", numberFormatInfo) + " <";
				nextLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_1"));
				nextLeagueScore.text = "> " + ServerData.LEAGUE_2_RANKPOINTS.ToString("n", numberFormatInfo);
			}else if(SAUser.league == 0){
				leagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_3"));
				previousLeague.SetActive(false);
				nextLeagueName.text = Localization.GetTranslationForWord(Localization.GetWord("LEAGUE_2"));
				nextLeagueScore.text = "> " + ServerData.LEAGUE_1_RANKPOINTS.ToString("n", numberFormatInfo);
			}
		}
	}
	
	void Update () {
		// Time.time rounded up changes once per second, so the body runs about once per second and
		// not every frame.
		if(oldtime != Mathf.Ceil(Time.time))
		{
			oldtime = Mathf.Ceil(Time.time);
			int unix_time = Util.GetUTCUnixTimeSecsLikeInt();
			// Shifts the clock by the recalculation day and restart hour, then takes the remainder
			// of a 7-day period to find the current week's start. With both offsets 0 and
			// unix_time 700000: 700000 % 604800 = 95200, start 604800, end 1209600.
			int start_time = unix_time - (unix_time - (ServerData.RATING_RECALC_DAY * 60 * 60 * 24) - (ServerData.RESTART_TIME_UTC * 60 * 60)) % (7 * 60 * 60 * 24);
			int end_time = start_time + (7 * 60 * 60 * 24);
			double sec = (end_time - unix_time);
			// min holds whole days left and hour the remaining whole hours. Continuing the
			// example: 509600 seconds left gives 5 days, then 77600 seconds gives 21 hours.
			double min = System.Math.Floor(sec / 60 / 60 / 24);
			sec -= min * 60 * 60 * 24;
			double hour = System.Math.Floor(sec / 60 / 60);
			
			// The same day/hour text is shared by the weekly, royal and league timers.
			string timer = string.Format(Localization.GetTranslationForWord(Localization.GetWord("DAY_HOURS")), min, hour);
			weektimer.text =  timer;
			if(weekRoyalbtn != null){
				weekRoyaltimer.text =  timer;
			}
			if(leaguebtn != null){
				leaguetimer.text =  timer;
			}
			if(TournamentBtn != null){
				if(Tournament.season_end != 0){
					// Both values are in milliseconds, and the server delta aligns local time with
					// the server. A negative remainder is clamped to zero.
					long unixTime = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
					long sec1 = System.Math.Max(0L, Tournament.season_end - unixTime);
					// DateTime ticks are 100 ns, so milliseconds times 10000 give ticks. For
					// 90,000,000 ms (25 hours), Day is 2 and Hour is 1, so the label reads 1 day 1
					// hour.
					System.DateTime time = new System.DateTime(sec1 * 10000, System.DateTimeKind.Utc);
					int ggday = time.Day - 1;
					int hhour = time.Hour;
					TournamentTimer.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("DAY_HOURS")), ggday, hhour);
				}else{
					// A season_end of zero is shown as "N/A" and not as a countdown.
					TournamentTimer.text = "N/A";
				}
			}
		}
	}
}
