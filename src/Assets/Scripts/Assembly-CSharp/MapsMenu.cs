/*
 * Shows or hides map-menu widgets according to three inspector flags. For war bids or daily
 * quests, it also tells the parent's MenuMapsScroll which mode to use.
 */
using UnityEngine;

public class MapsMenu : UnityEngine.MonoBehaviour
{
    public GameObject dailyQuests;
    public GameObject warBid;
    public GameObject checkIn;
    public GameObject noTeamDeathmatch;
    public GameObject chatBtn;
    public GameObject infoWarBtn;
    public GameObject infoTournnamentBtn;

    public bool dailyQuestsActive;
    public bool warBidActive;
    public bool checkInActive;

    private int first_start;

    private void Start()
    {
        if (this.first_start < 2)
            return;
        this.InitMapSelect();
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        // The counter is read before it is incremented, so the first two enables skip setup and it
        // runs from the third enable on.
        if (this.first_start >= 2)
            this.InitMapSelect();
        ++this.first_start;
    }

    private void InitMapSelect()
    {
      this.checkIn.SetActive(this.checkInActive);
      this.dailyQuests.SetActive(this.dailyQuestsActive);
      this.warBid.SetActive(this.warBidActive);
      // Chat shows for a war bid or a check-in. The no-team notice shows only when no flag is set
      // and SAUser.squad_id is 0.
      this.chatBtn.SetActive(this.warBidActive || this.checkInActive);
      this.infoWarBtn.SetActive(this.warBidActive);
      this.infoTournnamentBtn.SetActive(this.checkInActive);
      this.noTeamDeathmatch.SetActive(!this.dailyQuestsActive && !this.warBidActive && !this.checkInActive && SAUser.squad_id == 0);
      // A war bid takes precedence over daily quests. Both paths need a MenuMapsScroll on the
      // parent object.
      if (this.warBidActive)
      {
        MenuMapsScroll mapsScroll = this.transform.parent.GetComponent<MenuMapsScroll>();
        mapsScroll.SetWarBid();
      }
      else
      {
        if (!this.dailyQuestsActive)
          return;
        MenuMapsScroll mapsScroll = this.transform.parent.GetComponent<MenuMapsScroll>();
        mapsScroll.SetDailyQuests();
      }
    }
}
