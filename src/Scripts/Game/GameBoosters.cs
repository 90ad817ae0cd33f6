/*
 * Handles a booster button during battle. When boosters are owned, a click asks the server to use
 * the booster or switch it off; otherwise it opens a purchase confirm panel revealed by a mask
 * animation. Opening a panel sets currenttype on every sibling to that panel's type. OnAnyPress
 * reacts only where type equals currenttype, closing the panel on any press outside its own button
 * and buy button. Keys 1 to 3 trigger the health, bullet and location buttons.
 */
using UnityEngine;

public class GameBoosters : MonoBehaviour {

    public SniperArena.BoosterTypes type;
    public tk2dUIItem buybutton;
    public tk2dUIMask mask;
    public GameObject confirm;
    public float animspeed = 7.5f;

    private bool showconfirm;
    /// <summary>
    /// Mask size at Start, used as the closed size each reveal starts from.
    /// </summary>
    private Vector2 maskclosescale;
    private float velo;
    /// <summary>
    /// Type of the booster whose confirm panel is the current one; starts as the type parsed from
    /// this object's name.
    /// </summary>
    private SniperArena.BoosterTypes currenttype;
    private ShopItem buyItem;
    private tk2dUIItem btn;

    void Start () {
        maskclosescale = mask.size;
        this.GetComponent<tk2dUIItem>().OnClick += OnClick;
        buybutton.OnClick += OnBuyBooster;
        // Global press handler; removed in OnDestroy because the manager outlives this component.
        tk2dUIManager.Instance.OnAnyPress += OnAnyPress;
        currenttype = (SniperArena.BoosterTypes)System.Enum.Parse(typeof(SniperArena.BoosterTypes), this.name.ToLower());
        // Same shop id rule as the indicator uses: item_id 1 + type * 3.
        foreach(ShopItem shopItem in Shop.items[3].Values)
            if(shopItem.group == Shop.Groups.Boosters && shopItem.item_id == 1 + (int)currenttype * 3){
                buyItem = shopItem;
                break;
            }
        btn = this.GetComponent<tk2dUIItem>();
    }

    private void OnBuyBooster(){
        // Without enough crystals the press does nothing; otherwise crystals are deducted locally,
        // the server is told, and the panel closes.
        if(Money.Cry >= buyItem.price){
            Money.Pay(buyItem.price, Money.MoneyTypes.Crystals);
            SocketServerLink.Instance.BuyBoosterInBattle(buyItem);
            Sounds.gameMenu.PlaySound("waste_gems");
            Off();
        }
    }

    public void OnAnyPress(){
        if(type == currenttype){
            // The first non-null pressed item decides; a press on anything other than this button
            // or its buy button closes the panel.
            foreach(tk2dUIItem item in tk2dUIManager.Instance.PressedUIItems)
                if(item != null){
                    if(item != this.GetComponent<tk2dUIItem>() && item != buybutton)
                        Off();
                    break;
                }
            tk2dUIItem pressed = tk2dUIManager.Instance.PressedUIItem;
            if(pressed != null && pressed != this.GetComponent<tk2dUIItem>() && pressed != buybutton)
                Off();
        }
    }

    private void OnClick(){
        if(SAUser.boosters[(int)type] > 0){ //use booster
            // booster_pending blocks new requests until it is cleared, so repeated clicks send
            // only one request.
            if(!SAUser.booster_pending){
                // Health is always a plain use. Other types toggle: an active permanent booster is
                // switched off, an active timed one is sent UseBooster with true, and an inactive
                // one with false.
                if(type != SniperArena.BoosterTypes.health){
                    if(SAUser.GetBoosterState(type)){ //off booster
                        if(SAUser.GetBoosterPermanentState(type))
                            SocketServerLink.Instance.OffBooster((int)type);
                        else
                            SocketServerLink.Instance.UseBooster((int)type, true);
                    }
                    else //on booster
                        SocketServerLink.Instance.UseBooster((int)type, false);
                }
                else
                    SocketServerLink.Instance.UseBooster((int)type, false);
                SAUser.booster_pending = true;
            }
        }
        else{ //purchase booster
            if(!showconfirm){
                // Mask height 0 marks a fully revealed panel, so a second click on the same
                // booster closes it instead of reopening it.
                if(mask.size.y == 0f && currenttype == type){
                    Off();
                    return;
                }
                GameBoosters[] boosters = this.transform.parent.GetComponentsInChildren<GameBoosters>();
                // Points every sibling's currenttype at this type, so only this button handles
                // outside presses.
                foreach(GameBoosters booster in boosters){
                    booster.currenttype = type;
                    Off();
                }
                showconfirm = true;
                confirm.SetActive(true);
                tk2dSlicedSprite[] sprites = confirm.GetComponentsInChildren<tk2dSlicedSprite>();
                foreach(tk2dSlicedSprite spr in sprites){
                    if(spr.name == "Background"){
                        // The confirm background is blue when the player can afford the item and
                        // unactive otherwise; SetSprite runs only when the sprite has to change.
                        string needname = Money.Cry >= buyItem.price ? "BtnBlue" : "BtnUnactive";
                        if(spr.CurrentSprite.name != needname)
                            spr.SetSprite(needname);
                    }
                }
                // Restarts the reveal from the closed size, with zero velocity for SmoothDamp.
                mask.size = maskclosescale;
                mask.Build();
                velo = 0f;
            }
        }
    }

    void Update () {
        // Keys 1, 2 and 3 click the health, bullet and location buttons, but only while the button
        // object is active.
        if(Input.GetKeyDown(KeyCode.Alpha1) && type == SniperArena.BoosterTypes.health || Input.GetKeyDown(KeyCode.Alpha2) && type == SniperArena.BoosterTypes.bullet ||
            Input.GetKeyDown(KeyCode.Alpha3) && type == SniperArena.BoosterTypes.location){
            if(btn.gameObject.activeSelf)
                btn.SimulateClick();
        }
        if(showconfirm){
            // SmoothDamp uses a smooth time of animspeed * deltaTime, e.g. 7.5 * 0.016 = 0.12 s;
            // below 5 the height snaps to 0 and the animation stops.
            mask.size = new Vector2(mask.size.x, Mathf.SmoothDamp(mask.size.y, 0f, ref velo, animspeed * Time.deltaTime));
            mask.Build();
            if(mask.size.y <= 5f) {
                mask.size.y = 0f;
                mask.Build();
                showconfirm = false;
            }
        }
    }

    /// <summary>
    /// Does nothing if the confirm panel is already hidden; otherwise resets the mask to closed and
    /// hides the panel.
    /// </summary>
    public void Off() {
        if(confirm.activeSelf){
            mask.size = maskclosescale;
            mask.Build();
            showconfirm = false;
            confirm.SetActive(false);
        }
    }

    private void OnDestroy() {
        tk2dUIManager.Instance.OnAnyPress -= OnAnyPress;
    }
}
