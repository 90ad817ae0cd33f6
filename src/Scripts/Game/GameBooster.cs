/*
 * Drives one in-battle booster indicator: its price, the count the player owns, and its colour and
 * view as the booster turns on and off. Start resolves the booster type from the object name and
 * the price from the shop. Update then polls SAUser every frame and switches the display when the
 * booster's active flag changes. White means owned and idle, gray none owned, orange active, and
 * red active and permanent.
 */
using UnityEngine;

public class GameBooster : MonoBehaviour {
    public GameObject onState;
    public GameObject offState;
    public GameObject timeState;
    public tk2dTextMesh costMesh;
    public tk2dTextMesh valueMesh;
    public tk2dTextMesh timeValueMesh;
    public int cost;
    public tk2dSprite scope;
    /// <summary>
    /// Parsed from the object's name, so the lower-cased name must equal an enum member or
    /// Enum.Parse throws.
    /// </summary>
    protected SniperArena.BoosterTypes type;
    /// <summary>
    /// The display's own record of the booster state; compared with SAUser each frame to detect
    /// changes.
    /// </summary>
    protected bool booster_on = false;
    protected Color col_gray = new Color(0.8901961f, 0.8901961f, 0.8901961f, 0.7019608f);
    protected Color col_orange = new Color(1, 0.7058824f, 0, 1);

    void Start () {
        type = (SniperArena.BoosterTypes)System.Enum.Parse(typeof(SniperArena.BoosterTypes), this.name.ToLower());
        // Booster shop items use id 1 + type * 3, so type index 2 matches item_id 7; if none
        // matches, the inspector cost stays.
        foreach(ShopItem shopItem in Shop.items[3].Values)
            if(shopItem.group == Shop.Groups.Boosters && shopItem.item_id == 1 + (int)type * 3) {
                cost = shopItem.price;
                break;
            }
        costMesh.text = cost.ToString();
        costMesh.Commit();
        valueMesh.text = SAUser.boosters[(int)type].ToString();
        valueMesh.Commit();
        offState.SetActive(false);
        onState.SetActive(true);
        collider.enabled = true;
        if (SAUser.boosters[(int)type] > 0) {
            SetColor(Color.white);
        } else {
            SetColor(col_gray);
        }
    }

    /// <summary>
    /// Tints the on-state sprites and the count, plus the timer visuals when present; timeState may
    /// be left unset for boosters without a timer.
    /// </summary>
    private void SetColor(Color c) {
        foreach (tk2dSprite sprt in onState.GetComponentsInChildren<tk2dSprite>()) {
            sprt.color = c;
        }
        valueMesh.color = c;
        if (timeState != null) {
            foreach (tk2dSprite sprt in timeState.GetComponentsInChildren<tk2dSprite>()) {
                sprt.color = c;
            }
            timeValueMesh.color = c;
        }
    }

    void Update() {
        // Edge detection: the on and off handlers run only in the frame where SAUser's state
        // differs from booster_on.
        if (!booster_on && SAUser.GetBoosterState(type)) {
            OnBoosterOnDelayed();
        }
        if (booster_on && !SAUser.GetBoosterState(type)) {
            OnBoosterOffDelayed();
        }
        if (booster_on) {
            SetColor(SAUser.GetBoosterPermanentState(type) ? Color.red : col_orange);
        } else {
            SetColor(SAUser.boosters[(int)type] > 0 ? Color.white : col_gray);
        }
        valueMesh.text = SAUser.boosters[(int)type].ToString();
        valueMesh.Commit();
        // Only the location booster shows a countdown, read from SAUser's booster value while it
        // is active.
        if (type == SniperArena.BoosterTypes.location && SAUser.GetBoosterState(SniperArena.BoosterTypes.location)) {
            timeValueMesh.text = SAUser.GetBoosterValue(SniperArena.BoosterTypes.location).ToString();
            timeValueMesh.Commit();
        }
    }

    /// <summary>
    /// For location this swaps to the timer view, so location boosters need timeState assigned; for
    /// bullet it also tints the scope red.
    /// </summary>
    private void OnBoosterOnDelayed() {
        if (type == SniperArena.BoosterTypes.location) {
            onState.SetActive(false);
            timeState.SetActive(true);
        }
        if (type == SniperArena.BoosterTypes.bullet) {
            scope.color = Color.red;
        }
        SetColor(col_orange);
        valueMesh.text = SAUser.boosters[(int)type].ToString();
        valueMesh.Commit();
        booster_on = true;
    }

    /// <summary>
    /// Restores the normal view only if the timer view was showing, and undoes the bullet scope
    /// tint.
    /// </summary>
    private void OnBoosterOffDelayed() {
        if (timeState != null && timeState.activeSelf) {
            timeState.SetActive(false);
            onState.SetActive(true);
        }
        if (type == SniperArena.BoosterTypes.bullet) {
            scope.color = Color.white;
        }
        SetColor(SAUser.boosters[(int)type] > 0 ? Color.white : col_gray);
        booster_on = false;
    }

    private void OnDestroy() {
    }

}
