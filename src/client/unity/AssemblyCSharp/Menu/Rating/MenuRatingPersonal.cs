/*
 * Shows a scrollable leaderboard of players, friends, nations (flag area) or squads, chosen by the
 * inspector-set type and area, and pins the local user's own entry in a separate row. Start
 * subscribes one server-result event for the type and area pair, and OnDestroy removes the same
 * subscription. Update calls On whenever the panel is not marked on, and On either reuses a result
 * loaded under a minute ago or clears the list and starts a coroutine that sends the request after
 * half a second. The matching result handler then builds one row per entry, fills the pinned row
 * when the user's own entry appears, and clears the inprocess flag so a later request can go out.
 * Each frame, Update hides the pinned row while the user's own row in the list is on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Needs to be enabled for Update to drive loading, and the type and area values must be set before
/// Start, because the event subscriptions are chosen there once and are not changed later.
/// </summary>
public class MenuRatingPersonal : MonoBehaviour
{
	public enum Type
	{
		personal,
		friends,
		squad
	}

	public enum Areas
	{
		week,
		alltime,
		league,
		region,
		flag,
		find,
		weekRoyal,
		tournament
	}

	/// <summary>
	/// Together with type, picks the server event, the request sent and the handler that builds
	/// rows. Pairs with no branch, such as friends with league, subscribe to nothing and send
	/// nothing.
	/// </summary>
	public Areas area;
	public Type type;

	public GameObject loadinggo;
	public GameObject contentgo;

	public tk2dUIScrollableArea scroll;

	public float angle;
	public Transform spiner;

	public GameObject ratingrowprefab;
	public GameObject cupratingrowprefab;
	public GameObject squadratingrowprefab;

	public RatingPlayerRow myrating;
	public RatingCupRow myratingcup;
	public RatingSquadRow myratingsquad;

	/// <summary>
	/// Each of these three holds the user's own entry once a handler has matched it, and stays null
	/// otherwise. Update reads them to decide whether to toggle the pinned row, and Reset clears
	/// them.
	/// </summary>
	private ISFSObject myrateobj;
	private CupRating myratecupobj;
	private Squad myratesquadobj;

	/// <summary>
	/// The row in the scroll list that holds the user's own entry. Update compares its world height
	/// with a threshold.
	/// </summary>
	private GameObject myrowinlistgo;

	/// <summary>
	/// Set when a request goes out and cleared by every result handler and by OnDisable. While it
	/// is true, the request coroutines return at once, so repeated calls cannot stack requests.
	/// </summary>
	private bool inprocess = false;

  /// <summary>
  /// White at 20% alpha. Cup icons are tinted with it when the count is positive, so a positive
  /// count shows faded and a negative count shows opaque.
  /// </summary>
  Color colorTransparency = new Color(1f, 1f, 1f, 0.2f);

  private tk2dCamera guicamera;

  public tk2dSlicedSprite lineTop;

  public tk2dUIMask mask;

  public tk2dUITextInput searchtext;
  public tk2dUIItem searchbtn;

  public tk2dTextMesh cupOneText;
  public tk2dTextMesh cupOneEliteText;
  public tk2dTextMesh topSniperText;

  public tk2dTextMesh cupThreeText;

  public tk2dTextMesh cupTwoText;
  public tk2dTextMesh cupTwoEliteText;

  public tk2dTextMesh cupFourText;

  private void Start()
  {
    guicamera = tk2dCamera.Instance;
    // Stretches the header line so it fills the screen width apart from a 272-unit margin. For
    // example, a right screen edge at x = 640 gives (640 - 272) * 2 = 736.
    var width = (guicamera.ScreenExtents.xMax - 272f) * 2;
    lineTop.dimensions = new Vector2(width, lineTop.dimensions.y);

    // Each if here must have a matching removal in OnDestroy, or the server link keeps calling
    // into this destroyed component.
    if (type == Type.personal)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnGetWeekRatings += OnGetRatings;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnGetAllTimeRatings += OnGetRatings;

			if (area == Areas.league)
				SocketServerLink.Instance.OnGetLeagueRatings += OnGetRatings;

			if (area == Areas.region)
				SocketServerLink.Instance.OnGetRegionRatings += OnGetRatings;

			if (area == Areas.flag)
				SocketServerLink.Instance.OnGetCupRatings += OnCupGetRatings;

			if (area == Areas.weekRoyal)
				SocketServerLink.Instance.OnGetChampionRatings += OnGetRatings;
		}

		if (type == Type.friends)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnGetFriendsWeekRatings += OnGetRatings;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnGetFriendsAllTimeRatings += OnGetRatings;
		}

		if (type == Type.squad)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnSquadRatingsWeek += OnGetRatingsSquad;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnSquadRatingsAllTime += OnGetRatingsSquad;

			if (area == Areas.find)
				SocketServerLink.Instance.OnSquadSearchOk += OnSquadSearch;

      if (area == Areas.weekRoyal)
        SocketServerLink.Instance.OnSquadRatingsChampion += OnGetRatingsSquad;

      if (area == Areas.tournament)
        SocketServerLink.Instance.OnSquadRatingsTournament += OnGetRatingsSquad;
    }

    // The search button is wired only for the squad search area, because only GetRating's squad
    // find branch reads searchtext.
    if (type == Type.squad && area == Areas.find)
    {
      searchbtn.OnClick += OnClickSearch;
    }
  }

	public void OnClickSearch()
	{
		// Reset clears the old results and shows the spinner before the new search request goes
		// out.
		Reset();

		StartCoroutine("GetRating");
	}

	public void Reset()
	{
		// The child rows are gathered into a list first and destroyed in a second pass, so no
		// object is destroyed while the transform's children are still being enumerated.
		var children = new List<GameObject>();
		foreach (var child in scroll.contentContainer.transform)
		{
			children.Add(((Transform)child).gameObject);
		}

		children.ForEach(child => Destroy(child));

		// Clearing these means Update stops toggling the pinned row until a new result marks the
		// user's own entry again.
		myrateobj = null;
		myratecupobj = null;
		myratesquadobj = null;
		myrowinlistgo = null;

		loadinggo.SetActive(true);
		contentgo.SetActive(false);
	}

  /// <summary>
  /// Builds squad rows from a squad rating result. The tournament area counts cup_4 and swaps in
  /// its own icons, and every other area counts cup_2.
  /// </summary>
  void OnGetRatingsSquad(List<Squad> squads)
  {
    loadinggo.SetActive(false);
    contentgo.SetActive(true);


    for (int i = 0, count = squads.Count; i < count; i++)
    {
      var newSquad = squads[i];

      var newrow = Instantiate(squadratingrowprefab) as GameObject;
      newrow.transform.parent = scroll.contentContainer.transform;
      // Rows are spaced 110 units apart downward from the top of the content container. For
      // example, the third entry (i = 2) sits at y = -220.
      newrow.transform.localPosition = new Vector3(0, i * -110, 0);

      RatingSquadRow rater = newrow.GetComponent<RatingSquadRow>();
      rater.posemesh.text = (i + 1).ToString();
      rater.squadName.text = squads[i].name;
      rater.squadIcon.spriteId = rater.squadIcon.GetSpriteIdByName(Shop.emblems[squads[i].emblem_id].name);
      bool tournamentType = false;
      if (area == Areas.tournament)
      {
        tournamentType = true;
        rater.cupIcon.SetSprite("Cup_4");
        rater.membersIcon.SetSprite("CrossedSwords");
        rater.rankIcon.SetSprite("star_mmr");
        // Besides the list row, the tournament area also switches the pinned row's icons, so the
        // pinned row matches the list even when the user's squad is not found.
        rater.rankIcon.scale = new Vector3(0.85f, 0.85f, 1f);

        myratingsquad.membersIcon.SetSprite("CrossedSwords");
        myratingsquad.rankIcon.SetSprite("star_mmr");
        myratingsquad.rankIcon.scale = new Vector3(0.85f, 0.85f, 1f);
      }

      int cupCount = tournamentType ? newSquad.cup_4 : newSquad.cup_2;

      // A cup count of zero leaves the badge hidden. Otherwise it shows the absolute value: -3 and
      // 3 both read "x3", and 3 is drawn faded.
      if (cupCount != 0)
      {
        rater.cup.gameObject.SetActive(true);
        rater.cupValue.text = "x" + Mathf.Abs(cupCount);

        if (cupCount > 0)
		    {
				  rater.cupIcon.color = colorTransparency;
		    }
      }

      rater.wins.text = squads[i].wins.ToString();
      rater.members.text = squads[i].members.Count + "/" + squads[i].max_members;
      rater.rank.text = squads[i].rankpoints.ToString();
      rater.squad_id = squads[i].id;


      if (i == 0) rater.isFirstPlace = true;



      // Runs on every entry, so the pinned squad row stays hidden whenever the user has no squad,
      // even if it was shown before.
      myratingsquad.gameObject.SetActive(SAUser.squad != null);
      // The myratesquadobj == null test makes only the first matching entry fill the pinned row,
      // even if the squad appears more than once.
      if (SAUser.squad != null && squads[i].id == SAUser.squad.id && myratesquadobj == null)
      {
        myrowinlistgo = newrow;
        myratesquadobj = newSquad;

        myratingsquad.posemesh.text = (i + 1).ToString();
        myratingsquad.squadName.text = squads[i].name;
        myratingsquad.squadIcon.spriteId = rater.squadIcon.GetSpriteIdByName(Shop.emblems[squads[i].emblem_id].name);

        if (cupCount != 0)
        {
          myratingsquad.cup.gameObject.SetActive(true);
          myratingsquad.cupValue.text = "x" + Mathf.Abs(cupCount);

          if (cupCount > 0)
          {
            myratingsquad.cupIcon.color = colorTransparency;
          }
        }

        myratingsquad.wins.text = squads[i].wins.ToString();
        myratingsquad.members.text = squads[i].members.Count + "/" + squads[i].max_members;
        myratingsquad.rank.text = squads[i].rankpoints.ToString();

        rater.ismyself = true;
      }

      // Destroys the row at index 100, and the last row whenever the user's own squad has been
      // matched. This runs after the matching above, so the pinned row keeps the values it copied.
      if (i == 100 || ( i == count-1 && myratesquadobj != null ) ) Destroy(newrow);

      if (rater != null) rater.Setup();
    }

    // The 112.2 added past the measured rows gives the scroll area extra length beyond the last
    // row.
    scroll.ContentLength = scroll.MeasureContentLength() + 112.2f;

    // The user's squad is not in the result. The pinned row shows position 0, and for the listed
    // area and cup count cases it is hidden entirely.
    if (myratesquadobj == null)
    {
      myratingsquad.foundonserver = false;
      myratingsquad.Setup();
      myratingsquad.posemesh.text = "0";

      if (SAUser.squad != null )
      {
        if ((area == Areas.week && SAUser.squad.cup_2 != 0) || 
        (area == Areas.weekRoyal && SAUser.squad.cup_2 == 0) ||
        (area == Areas.tournament && SAUser.squad.cup_4 == 0))
        {
          myratingsquad.gameObject.SetActive(false);
        }
      }
    }

    // Each of these three headers shows a global cup count from ServerData, and only for the
    // matching squad area.
    if (type == Type.squad && area == Areas.week)
    {
      cupTwoText.text = ServerData.CUP_2_COUNT.ToString();
    }

    if (type == Type.squad && area == Areas.weekRoyal)
    {
      cupTwoEliteText.text = ServerData.CUP_2_ELITE_COUNT.ToString();
    }

    if (type == Type.squad && area == Areas.tournament)
    {
      cupFourText.text = ServerData.CUP_4_COUNT.ToString();
    }

    inprocess = false;
  }

	/// <summary>
	/// Builds rows for squad search results. Unlike the rating handler, it has no pinned-row match
	/// and removes no rows, and it always hides the pinned squad row.
	/// </summary>
	void OnSquadSearch(List<Squad> squads)
	{
		loadinggo.SetActive(false);
		contentgo.SetActive(true);

		for (int i = 0, count = squads.Count; i < count; i++)
		{
			var newSquad = squads[i];

			var newrow = Instantiate(squadratingrowprefab) as GameObject;
			newrow.transform.parent = scroll.contentContainer.transform;
			newrow.transform.localPosition = new Vector3(0, i * -110, 0);

			RatingSquadRow rater = newrow.GetComponent<RatingSquadRow>();
			rater.posemesh.text = (i + 1).ToString();
			rater.squadName.text = squads[i].name;
			// The status label is made visible only for status 1, yet its text is set for every
			// squad.
			rater.squadStatus.gameObject.SetActive(squads[i].status == 1);
			rater.squadStatus.text = Localization.GetTranslationForWord(Localization.GetWord(squads[i].GetStatusText()));
			rater.squadIcon.spriteId = rater.squadIcon.GetSpriteIdByName(Shop.emblems[squads[i].emblem_id].name);

			int cupCount = newSquad.cup_2;

			if (cupCount != 0)
			{
				rater.cup.gameObject.SetActive(true);
				rater.cupValue.text = "x" + Mathf.Abs(cupCount);

        if (cupCount > 0)
        {
          rater.cupIcon.color = colorTransparency;
        }
			}

			rater.wins.text = squads[i].wins.ToString();
			rater.members.text = squads[i].members.Count + "/" + squads[i].max_members;
			rater.rank.text = squads[i].rankpoints.ToString();
			rater.squad_id = squads[i].id;

			if (i == 0) rater.isFirstPlace = true;

			myratingsquad.gameObject.SetActive(false);

			if (rater != null) rater.Setup();
		}

		scroll.ContentLength = scroll.MeasureContentLength() + 112.2f;
		inprocess = false;
	}

	/// <summary>
	/// Builds rows for the national (flag) ranking. Each entry's flag_id is used as an index into
	/// ServerData.flagInfo for both the flag sprite and the localized flag name.
	/// </summary>
	void OnCupGetRatings(List<CupRating> listCupRating)
	{
		loadinggo.SetActive(false);
		contentgo.SetActive(true);

		for (int i = 0, count = listCupRating.Count; i < count; i++)
		{
			var newCupRating = listCupRating[i];

			int flag_id = newCupRating.flag_id;

			var newrow = Instantiate(cupratingrowprefab) as GameObject;
			newrow.transform.parent = scroll.contentContainer.transform;
			newrow.transform.localPosition = new Vector3(0, i * -110, 0);

			RatingCupRow rater = newrow.GetComponent<RatingCupRow>();
			rater.posemesh.text = (i + 1).ToString();
			rater.flagicon.SetSprite(ServerData.flagInfo[flag_id].name);
			rater.flagname.text = Localization.GetTranslationForWord(Localization.GetWord(ServerData.flagInfo[flag_id].name)).ToUpper();

			int[] cups = newCupRating.cups;
			// The cups array may be shorter than two. A missing slot, zero or a negative count
			// leaves that cup hidden, so only positive counts get a badge.
			if (cups.Length > 0 && cups[0] > 0)
			{
				rater.cup1.gameObject.SetActive(true);
				rater.cup1Value.text = "x" + Mathf.Abs(cups[0]);
			}
			if (cups.Length > 1 && cups[1] > 0)
			{
				rater.cup2.gameObject.SetActive(true);
				rater.cup2Value.text = "x" + Mathf.Abs(cups[1]);
			}

			rater.rankpoints.text = newCupRating.rankpoints.ToString();

			if (i == 0) rater.isFirstPlace = true;

			// The user's own entry is the first row whose flag matches SAUser.flag_id.
			if (flag_id == SAUser.flag_id && myratecupobj == null)
			{
				myrowinlistgo = newrow;
				myratecupobj = newCupRating;

				myratingcup.posemesh.text = (i + 1).ToString();
				myratingcup.flagicon.SetSprite(ServerData.flagInfo[flag_id].name);
				myratingcup.flagname.text = Localization.GetTranslationForWord(Localization.GetWord(ServerData.flagInfo[flag_id].name)).ToUpper();
				if (cups.Length > 0 && cups[0] > 0)
				{
					myratingcup.cup1.gameObject.SetActive(true);
					myratingcup.cup1Value.text = "x" + Mathf.Abs(cups[0]);
				}
				if (cups.Length > 1 && cups[1] > 0)
				{
					myratingcup.cup2.gameObject.SetActive(true);
					myratingcup.cup2Value.text = "x" + Mathf.Abs(cups[1]);
				}

				myratingcup.rankpoints.text = newCupRating.rankpoints.ToString();

				rater.ismyself = true;
			}

			if (rater != null) rater.Setup();
		}

		scroll.ContentLength = scroll.MeasureContentLength() + 112.2f;

		// The user's flag is not in the list, so the pinned row is set up as not found.
		if (myratecupobj == null)
		{
			myratingcup.foundonserver = false;
			myratingcup.Setup();
		}

		inprocess = false;
	}


	/// <summary>
	/// Builds player rows for the personal and friends ratings. Unlike the other handlers, the
	/// position text comes from the server's position field rather than the row index.
	/// </summary>
	void OnGetRatings(ISFSArray ratingarray)
	{
		// Cleared here as well as in Reset, so the own-entry match is made against this result
		// alone.
		myrateobj = null;

		loadinggo.SetActive(false);
		contentgo.SetActive(true);

		for (int i = 0, count = ratingarray.Size(); i < count; i++)
		{
			var newobj = ratingarray.GetSFSObject(i);

			var newrow = Instantiate(ratingrowprefab) as GameObject;
			newrow.transform.parent = scroll.contentContainer.transform;
			newrow.transform.localPosition = new Vector3(0, i * -110, 0);

			RatingPlayerRow rater = newrow.GetComponent<RatingPlayerRow>();
			rater.posemesh.text = newobj.GetInt("position").ToString();
			rater.rankicon.SetSprite(Title.GetImageName(newobj.GetInt("rankpointsforimage")));
			rater.flagicon.SetSprite(ServerData.flagInfo[newobj.GetInt("flag")].name);
			rater.nickname.text = newobj.GetUtfString("nickname").ToUpper();

			string squad = newobj.GetUtfString("squad_name").ToUpper();
			// An empty squad name leaves the nickname as it is. For example, squad "abc" and
			// nickname "bob" give "[ABC] BOB".
			if (squad != string.Empty) rater.nickname.text = "[" + squad + "] " + rater.nickname.text;

			int av_id = newobj.GetInt("avatar_id");
			rater.avatar.spriteId = rater.avatar.GetSpriteIdByName(Shop.avatars[av_id].name);
			rater.rankicon.SetSprite(Title.GetImageName(newobj.GetInt("rankpointsforimage")));

			int cup1 = newobj.GetInt("cup_1");
			int cup3 = newobj.GetInt("cup_3");
			bool isVeteran = newobj.GetBool("veteran");

			// The cup badge shows when cup_1 is nonzero or cup_3 is negative. A negative cup_3
			// takes precedence and shows the Cup_3 icon with no count. For example, cup_1 = 0 and
			// cup_3 = -1 gives the icon alone, and cup_1 = -2 and cup_3 = 0 gives an opaque "x2".
			if (cup1 != 0 || cup3 < 0)
			{
				rater.cup.gameObject.SetActive(true);

		    rater.veteran.gameObject.SetActive(isVeteran);

				if (newobj.GetUtfString("nickname") == "PLAYERONE" && cup3 != 0) // test exception
				{
					rater.cupIcon.SetSprite("Cup_3_1");
					rater.cupValue.gameObject.SetActive(false);
				}
				else if (cup3 < 0)
				{
					rater.cupIcon.SetSprite("Cup_3");
					rater.cupValue.gameObject.SetActive(false);
				}
				else
				{
					rater.cupValue.text = "x" + Mathf.Abs(cup1);

					if (cup1 > 0)
					{
						rater.cupIcon.color = colorTransparency;
					}
				}
			}
			rater.rankpoints.text = newobj.GetInt("rankpoints").ToString();

			if (i == 0) rater.isFirstPlace = true;

			// The 64-bit database id is narrowed to int for the row. The own-entry test below
			// compares the full long value instead.
			rater.user_id = (int)newobj.GetLong("userdbid");

			if (newobj.GetLong("userdbid") == SAUser.USER_DB_ID && myrateobj == null)
			{
				myrowinlistgo = newrow;
				myrateobj = newobj;
        myrating.posemesh.text = newobj.GetInt("position").ToString();
				myrating.rankicon.SetSprite(Title.GetImageName(newobj.GetInt("rankpointsforimage")));
				myrating.avatar.spriteId = myrating.avatar.GetSpriteIdByName(Shop.avatars[av_id].name);
				myrating.flagicon.SetSprite(ServerData.flagInfo[newobj.GetInt("flag")].name);
				myrating.nickname.text = newobj.GetUtfString("nickname").ToUpper();

				if (squad != string.Empty) myrating.nickname.text = "[" + squad + "] " + myrating.nickname.text;
				myrating.rankpoints.text = newobj.GetInt("rankpoints").ToString();

				if (cup1 != 0 || cup3 < 0)
				{
					// The pinned row's cup block is optional, so its cup display is skipped when
					// the reference is unassigned.
					if (myrating.cup != null)
					{
						myrating.cup.gameObject.SetActive(true);
						myrating.veteran.gameObject.SetActive(isVeteran);


						if (rater.user_id == 112908) // test exception
						{
							myrating.cupIcon.SetSprite("Cup_3_1");
							myrating.cupValue.gameObject.SetActive(false);
						}
						else if (cup3 < 0)
						{
							myrating.cupIcon.SetSprite("Cup_3");
							myrating.cupValue.gameObject.SetActive(false);
						}
						else
						{
							myrating.cupValue.text = "x" + Mathf.Abs(cup1);

							if (cup1 > 0)
							{
								myrating.cupIcon.color = colorTransparency;
							}
						}
					}
				}

				rater.ismyself = true;
			}

			// Without parentheses, && binds tighter than ||. The row at index 100 is always
			// destroyed, and the last row is destroyed only once the user's own entry has been
			// matched.
			if (i == 100 || i == count-1 && myrateobj != null) Destroy(newrow);

			if (rater != null) rater.Setup();
		}

		scroll.ContentLength = scroll.MeasureContentLength() + 112.2f;

		// When the user's own entry is missing, the pinned row shows zero position and zero
		// points. It is hidden for the personal week area if the user's first cup count is
		// nonzero, and for the royal week area if that count is zero.
		if (myrateobj == null)
		{
			myrating.foundonserver = false;
			myrating.Setup();
			myrating.posemesh.text = "0";
			myrating.rankpoints.text = "0";

			if (type == Type.personal && area == Areas.week && SAUser.cups[0] != 0)
			{
				myrating.gameObject.SetActive(false);
			}

			if (type == Type.personal && area == Areas.weekRoyal && SAUser.cups[0] == 0)
			{
				myrating.gameObject.SetActive(false);
			}
		}

		if (type == Type.personal && area == Areas.week)
		{
			cupOneText.text = ServerData.CUP_1_COUNT.ToString();
		}

		if (type == Type.personal && area == Areas.weekRoyal)
		{
			cupThreeText.text = ServerData.CUP_3_COUNT.ToString();
			cupOneEliteText.text = ServerData.CUP_1_ELITE_COUNT.ToString();
		}

		inprocess = false;
	}

	private void OnEnable()
	{
		// Each re-enable clears on, so the next Update calls On. On either reloads or reuses the
		// result if it is less than a minute old.
		on = false;
	}

	bool on = false;
	private long lastTimeOn;

	/// <summary>
	/// Sets on first, so Update does not call this again every frame. Loads are throttled to one
	/// per 60000 ms (one minute) per panel.
	/// </summary>
	public void On()
	{
		on = true;

		var currentTimeORigin = Util.GetUTCUnixTimeMSecs();
		// Inside the minute window, the list already built is simply shown again, with no request
		// and no Reset.
		if (lastTimeOn > (currentTimeORigin - 60000))
		{
			loadinggo.SetActive(false);
			contentgo.SetActive(true);
			return;
		}

		// The time is recorded before the request is made, so a failed or slow request still
		// blocks reloads for a minute.
		lastTimeOn = currentTimeORigin;

		Reset();

    if (area != Areas.flag)
    {
      StartCoroutine(GetRating());
    }
    else
    {
      StartCoroutine(CupGetRatings());
    }
	}

	/// <summary>
	/// Clearing inprocess here means a request cut off by disabling does not block the next load.
	/// </summary>
	private void OnDisable()
	{
    if (area != Areas.flag)
    {
      StopCoroutine("GetRating");
    }
    else
    {
      StopCoroutine("CupGetRatings");
    }

		inprocess = false;
	}

	/// <summary>
	/// The half-second wait runs with the spinner showing. The request is made only when no other
	/// request is in progress, and the result comes back through OnCupGetRatings.
	/// </summary>
	IEnumerator CupGetRatings()
	{
		if (!inprocess)
		{
			inprocess = true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			yield return new WaitForSeconds(0.5f);

			if (area == Areas.flag)
			{
				SocketServerLink.Instance.CupGetRatings();
			}
		}
	}

  /// <summary>
  /// Sends one request, chosen by the type and area pair, after logging a screen name. The reply
  /// arrives through the event subscribed in Start, and the numeric argument differs per area as
  /// written.
  /// </summary>
  IEnumerator GetRating()
  {
    if (!inprocess)
    {
      inprocess = true;
      loadinggo.SetActive(true);
      contentgo.SetActive(false);
      yield return new WaitForSeconds(0.5f);

      if (type == Type.personal)
      {
        if (area == Areas.week) { GA.LogScreen("Ratings Personal Week"); SocketServerLink.Instance.GetRatings(2); }
        if (area == Areas.alltime) { GA.LogScreen("Ratings Personal All Time"); SocketServerLink.Instance.GetRatings(3); }
        if (area == Areas.league) { GA.LogScreen("Ratings Personal League"); SocketServerLink.Instance.GetRatings(4); }
        if (area == Areas.region) { GA.LogScreen("Ratings Personal Region"); SocketServerLink.Instance.GetRatings(5); }
        if (area == Areas.weekRoyal) { GA.LogScreen("Ratings Personal Royal"); SocketServerLink.Instance.GetRatings(6); }
      }

      if (type == Type.friends)
      {
        if (area == Areas.week) { GA.LogScreen("Ratings Friends Week"); SocketServerLink.Instance.FriendsGetRatings(2); }
        if (area == Areas.alltime) { GA.LogScreen("Ratings Friends All Time"); SocketServerLink.Instance.FriendsGetRatings(3); }
      }

      if (type == Type.squad)
      {
        if (area == Areas.week) { GA.LogScreen("Ratings Squad Week"); SocketServerLink.Instance.SquadGetRatings(2); }
        if (area == Areas.alltime) { GA.LogScreen("Ratings Squad All Time"); SocketServerLink.Instance.SquadGetRatings(3); }
        // The search sends the current text of the input field, and the results come back through
        // OnSquadSearch.
        if (area == Areas.find) { GA.LogScreen("Ratings Find Squad"); SocketServerLink.Instance.SquadSearch(searchtext.Text, true); }
        if (area == Areas.weekRoyal) { GA.LogScreen("Ratings Squad Royal"); SocketServerLink.Instance.SquadGetRatings(4); }
        if (area == Areas.tournament) { GA.LogScreen("Ratings Squad Tournament"); SocketServerLink.Instance.SquadGetRatings(5); }
      }
    }

  }

	// Update is called once per frame
	private void Update()
	{
		// Spins the loading indicator at angle degrees per second, independent of frame rate.
		spiner.Rotate(new Vector3(0, 0, angle * Time.deltaTime));

		if (myrateobj != null || myratecupobj != null || myratesquadobj != null)
		{
			if (myrowinlistgo != null)
			{
				// A world y above -530 counts as the user's own row being visible in the list,
				// which hides the pinned copy. Once the row scrolls below that line, the pinned
				// row appears again.
				if (myrowinlistgo.transform.position.y > -530)
				{
					if (type == Type.squad)
						myratingsquad.gameObject.SetActive(false);
					else
					if (area != Areas.flag)
						myrating.gameObject.SetActive(false);
					else
						myratingcup.gameObject.SetActive(false);
				}
				else
				{
					if (type == Type.squad)
						myratingsquad.gameObject.SetActive(true);
					else
					if (area != Areas.flag)
						myrating.gameObject.SetActive(true);
					else
						myratingcup.gameObject.SetActive(true);
				}
			}
		}

		// A friends list update newer than the last load zeroes the throttle time and clears on,
		// so the friends rating reloads right away.
		if (type == Type.friends && SAUser.friends_updated > lastTimeOn)
		{
			lastTimeOn = 0;
			on = false;
		}

		if (!on) On();
	}

	/// <summary>
	/// Removes the same single subscription that Start added for this type and area.
	/// </summary>
	private void OnDestroy()
	{
		if (type == Type.personal)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnGetWeekRatings -= OnGetRatings;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnGetAllTimeRatings -= OnGetRatings;

			if (area == Areas.league)
				SocketServerLink.Instance.OnGetLeagueRatings -= OnGetRatings;

			if (area == Areas.region)
				SocketServerLink.Instance.OnGetRegionRatings -= OnGetRatings;

			if (area == Areas.flag)
				SocketServerLink.Instance.OnGetCupRatings -= OnCupGetRatings;

			if (area == Areas.weekRoyal)
				SocketServerLink.Instance.OnGetChampionRatings -= OnGetRatings;
		}

		if (type == Type.friends)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnGetFriendsWeekRatings -= OnGetRatings;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnGetFriendsAllTimeRatings -= OnGetRatings;
		}

		if (type == Type.squad)
		{
			if (area == Areas.week)
				SocketServerLink.Instance.OnSquadRatingsWeek -= OnGetRatingsSquad;

			if (area == Areas.alltime)
				SocketServerLink.Instance.OnSquadRatingsAllTime -= OnGetRatingsSquad;

			if (area == Areas.find)
				SocketServerLink.Instance.OnSquadSearchOk -= OnSquadSearch;

      if (area == Areas.weekRoyal)
        SocketServerLink.Instance.OnSquadRatingsChampion -= OnGetRatingsSquad;

      if (area == Areas.tournament)
        SocketServerLink.Instance.OnSquadRatingsTournament -= OnGetRatingsSquad;
    }
	}
}
