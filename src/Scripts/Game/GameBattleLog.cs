/*
 * Shows a queue of battle log entries (kills, bonus pickups, quest progress) one at a time on a
 * four-faced cube that rotates about its X axis. The Add methods create each entry inactive and
 * append it to elements. Update parents the first queued entry to the top face, turns the cube a
 * quarter turn, then relabels the faces so the face now in view is front again. WaitForNextWord
 * keeps each entry up for waitfornext seconds. It then either fades the whole log out when the
 * queue is empty, or fades the old entry while the next one rotates in. The state field gates
 * these steps: idle allows a new switch, switching runs the rotation, and waitfornext waits on the
 * coroutine.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameBattleLog : MonoBehaviour {

    /// <summary>
    /// Kind tags for log entries; the kill element stores one in its elementType field.
    /// </summary>
    public enum ElementTypes{
        killelement = 0,
        bonuselement,
        joinelement
    }

    /// <summary>
    /// idle: ready to rotate in the next entry; switching: cube turning; waitfornext: entry on
    /// screen while WaitForNextWord runs.
    /// </summary>
    public enum States {
        idle = 0,
        switching,
        waitfornext
    }

    /// <summary>
    /// The cube's four faces; SortWordMeshes reassigns these references after every quarter turn,
    /// so front always names the face toward the viewer.
    /// </summary>
    [Serializable]
    public class ElementsStruct {
        public GameObject front;
        public GameObject top;
        public GameObject back;
        public GameObject bottom;
    }

    public States state;
    public ElementsStruct objectposes;
    public Transform cube;
    public GameObject killElementPrefab;
    public GameObject bonusElementPrefab;
    public GameObject questElementPrefab;
    public tk2dSprite background;
    /// <summary>
    /// Rotation speed in degrees per second; at 360 a quarter turn takes 0.25 s.
    /// </summary>
    public float speed = 360f;
    /// <summary>
    /// Seconds an entry stays on the front face before the log moves on.
    /// </summary>
    public float waitfornext = 1f;
    /// <summary>
    /// Fade duration in seconds for entries and for the background fade-in; the background fade-out
    /// takes 1.25 times this.
    /// </summary>
    public float hidetime = 0.25f;

    /// <summary>
    /// Set in any frame where entries are queued and consumed in the same frame.
    /// </summary>
    private bool nextword;
    /// <summary>
    /// Count of quarter turns started; the current turn's target angle is -switches * 90 degrees,
    /// so after three turns the cube sits at -270.
    /// </summary>
    private int switches;
    /// <summary>
    /// Accumulated cube rotation, applied at the end of every Update.
    /// </summary>
    private Vector3 rotation;

    /// <summary>
    /// Queue of entries not yet fully shown; elements[0] is the one being, or about to be, rotated
    /// in.
    /// </summary>
    [HideInInspector]
    public List<GameObject> elements = new List<GameObject>();

    //test
    public bool testelement;

    /// <summary>
    /// Builds a kill entry: flag indices look up sprite names in ServerData.flagInfo, nicknames are
    /// upper-cased and the action word is localised. The entry stays inactive until Update rotates
    /// it in.
    /// </summary>
    public void AddKill(int shooter_flag, string shooter_nickname, int target_flag, string target_nickname){
        GameObject element = (GameObject)Instantiate(killElementPrefab);
        GameBattleLogKillElement elemscrpt = element.GetComponent<GameBattleLogKillElement>();
        elemscrpt.shooterFlagSprt.SetSprite(ServerData.flagInfo[shooter_flag].name);
        elemscrpt.targetFlagSprt.SetSprite(ServerData.flagInfo[target_flag].name);
        elemscrpt.shooterText.text = shooter_nickname.ToUpper();
        elemscrpt.targetText.text = target_nickname.ToUpper();
        elemscrpt.actionText.text = Localization.GetTranslationForWord(Localization.GetWord("GAME_MESSAGE_KILL"));
        element.SetActive(false);
        elements.Add(element);
    }

    public void AddBonus(int shooter_flag, string shooter_nickname, MapBonus.MapBonusType bonustype, int reward){
        GameObject element = (GameObject)Instantiate(bonusElementPrefab);
        GamebattleLogBonusElement elemscrpt = element.GetComponent<GamebattleLogBonusElement>();
        elemscrpt.shooterFlagSprt.SetSprite(ServerData.flagInfo[shooter_flag].name);
        elemscrpt.shooterText.text = shooter_nickname.ToUpper();
        elemscrpt.bonustype = bonustype;
        elemscrpt.valueText.text = reward.ToString();
        // Limits the text mesh to exactly the digits of the reward, e.g. a reward of 300 gives
        // maxChars 3.
        elemscrpt.valueText.maxChars = elemscrpt.valueText.text.Length;
        element.SetActive(false);
        elements.Add(element);
    }

    /// <summary>
    /// Quest entries show the name followed by progress over amount, e.g. name Wins with progress 3
    /// and amount 10 reads Wins 3/10.
    /// </summary>
    public void AddQuestProgress(int progress, int amount, string name) {
        var element = (GameObject)Instantiate(questElementPrefab);
        var text = element.GetComponentInChildren<tk2dTextMesh>();
        text.text = name + " " + progress + "/" + amount;
        element.SetActive(false);
        elements.Add(element);
    }

    /// <summary>
    /// Unity stops coroutines when the object is disabled, so a log disabled mid-wait restarts the
    /// wait here; without it state would stay waitfornext and no further entries would show.
    /// </summary>
    private void OnEnable() {
        if (state == States.waitfornext)
            StartCoroutine("WaitForNextWord");
    }

    /// <summary>
    /// All faces start hidden; each is shown only when an entry rotates in on it.
    /// </summary>
    private void Start(){
        objectposes.front.gameObject.SetActive(false);
        objectposes.back.gameObject.SetActive(false);
        objectposes.top.gameObject.SetActive(false);
        objectposes.bottom.gameObject.SetActive(false);
    }

    private void Update(){
        // Any exception raised during the frame is caught and ignored, which skips the rest of
        // that frame's steps.
        try {
            // Inspector toggle that queues eight sample bonus entries once, then clears itself.
            if(testelement)
            {
                testelement = false;
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Dollars01, 300);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Crystals, 1);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Stamina, 1);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Health, 10);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Battery, 10);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Adrenaline, 1);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Bullet, 1);
                AddBonus(3, "testplayer", global::MapBonus.MapBonusType.Assistant, 1);
            }
            // A non-empty queue requests a switch every frame, but a switch only starts when state
            // is idle.
            if(elements.Count > 0)
                nextword = true;

            if(nextword){
                nextword = false;
                if(state == States.idle){
                    // Cancels a pending wait started by name, so it cannot reset state during the
                    // new rotation.
                    StopCoroutine("WaitForNextWord");
                    state = States.switching;
                    switches++;
                    // Back and bottom are out of view; the top face is the one a -90 degree turn
                    // about X brings to the front.
                    objectposes.back.gameObject.SetActive(false);
                    objectposes.bottom.gameObject.SetActive(false);
                    objectposes.top.gameObject.SetActive(true);
                    elements[0].transform.parent = objectposes.top.transform;
                    GameBattleLogKillElement killElementScr = elements[0].GetComponent<GameBattleLogKillElement>();
                    GamebattleLogBonusElement bonusElementScr = elements[0].GetComponent<GamebattleLogBonusElement>();
                    // Kill and bonus entries are raised by half the estimated height of their
                    // shooter text; any other entry sits at the face's origin.
                    if(killElementScr != null)
                        elements[0].transform.localPosition = new Vector3(0f, killElementScr.shooterText.GetEstimatedMeshBoundsForString(killElementScr.shooterText.text).size.y / 2f, 0f);
                    else if(bonusElementScr != null)
                        elements[0].transform.localPosition = new Vector3(0f, bonusElementScr.shooterText.GetEstimatedMeshBoundsForString(bonusElementScr.shooterText.text).size.y / 2f, 0f);
                    else
                        elements[0].transform.localPosition = Vector3.zero;
                    elements[0].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                    elements[0].transform.localScale = Vector3.one;
                    // Lays out the entry's parts only after it has its final parent, rotation and
                    // scale.
                    if(killElementScr != null)
                        killElementScr.SetupPosition();
                    if(bonusElementScr != null)
                        bonusElementScr.Setup();
                    // Fades the background in while the cube turns.
                    StartCoroutine(ShowBackground());
                }
            }

            if(state == States.switching){
                // The entry is activated here rather than when parented, so it appears only once
                // the turn is under way.
                elements[0].SetActive(true);
                rotation.x -= speed * Time.deltaTime;
                // The turn ends once the accumulated angle reaches the target. At 360 degrees/s
                // and 60 fps the cube moves 6 degrees a frame, so a turn takes about 15 frames.
                // The angle is then snapped to the exact multiple of 90 to drop any overshoot.
                if(Mathf.Abs(rotation.x) >= switches * 90f){
                    rotation.x = switches * 90f * -1f;
                    // After relabelling, the old front face is bottom and is hidden. The entry
                    // just shown, the first child of the new front, leaves the queue but stays on
                    // screen.
                    SortWordMeshes();
                    objectposes.bottom.gameObject.SetActive(false);
                    elements.Remove(objectposes.front.transform.GetChild(0).gameObject);
                    state = States.waitfornext;
                    StartCoroutine(WaitForNextWord());
                }
            }

            // Applied every frame, even when idle, so the cube holds its last snapped angle.
            cube.localRotation = Quaternion.Euler(rotation);
        } catch (Exception){}
    }

    /// <summary>
    /// Fades the background alpha from 0 up to 0.75 over hidetime; the lerp runs backwards, so with
    /// hidetime 0.25 at t = 0.125 alpha is 0.375. It is skipped when alpha is already 0.75, so
    /// back-to-back switches do not restart the fade.
    /// </summary>
    private IEnumerator ShowBackground(){
        if(background.color.a != 0.75f){
            float t = 0f;
            while(t < hidetime){
                float alpha = Mathf.Lerp(0.75f, 0f, (hidetime - t) / hidetime);
                background.color = new Color(background.color.r, background.color.g, background.color.b, alpha);
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
            }
            // Snaps to the exact target, since the loop's last t can stop short of hidetime.
            background.color = new Color(background.color.r, background.color.g, background.color.b, 0.75f);
        }
    }

    /// <summary>
    /// Fades the background alpha from 0.75 down to 0 over 1.25 * hidetime, 0.3125 s with the
    /// default, and is skipped if the background is already transparent.
    /// </summary>
    private IEnumerator HideBackground(){
        if(background.color.a != 0f){
            float t = 0f;
            while(t < hidetime * 1.25f){
                float alpha = Mathf.Lerp(0f, 0.75f, (hidetime * 1.25f - t) / (hidetime * 1.25f));
                background.color = new Color(background.color.r, background.color.g, background.color.b, alpha);
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
            }
            background.color = new Color(background.color.r, background.color.g, background.color.b, 0f);
        }
    }

    /// <summary>
    /// Runs once an entry has finished rotating in. After the display time it either fades out the
    /// whole log when nothing is queued, or starts HideOldWord without waiting so the next entry
    /// can rotate in while the old one fades. Either way, state returns to idle at the end.
    /// </summary>
    private IEnumerator WaitForNextWord(){
        yield return new WaitForSeconds(waitfornext);
        if(elements.Count <= 0){
            StartCoroutine(HideBackground());
            float t = 0f;
            float alpha; 
            while(t < hidetime){
                // Alpha falls from 1 to 0 across hidetime and is applied to every sprite and text
                // mesh under the front face, nested children included.
                alpha = Mathf.Lerp(0f, 1f, (hidetime - t) / hidetime);
                GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(objectposes.front, go => {
                    tk2dBaseSprite sprt = go.GetComponent<tk2dBaseSprite>();
                    if(sprt != null)
                        sprt.color = new Color(sprt.color.r, sprt.color.g, sprt.color.b, alpha);
                    tk2dTextMesh txt = go.GetComponent<tk2dTextMesh>();
                    if(txt != null)
                        txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);
                }, true);
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
            }
            // Hides the face and destroys the faded entry so it does not reappear when that face
            // rotates back into view.
            objectposes.front.gameObject.SetActive(false);
            if(objectposes.front.transform.childCount > 0) {
                Destroy(objectposes.front.transform.GetChild(0).gameObject);
            }
        }
        else
            StartCoroutine(HideOldWord());
        state = States.idle;
    }

    /// <summary>
    /// Fades every sprite and text under the current front face from 1 to 0 over hidetime, then
    /// destroys that face's first child; it runs alongside the next rotation.
    /// </summary>
    private IEnumerator HideOldWord(){
        float t = 0f;
        float alpha; 
        while(t < hidetime){
            alpha = Mathf.Lerp(0f, 1f, (hidetime - t) / hidetime);
            GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(objectposes.front, go => {
                tk2dBaseSprite sprt = go.GetComponent<tk2dBaseSprite>();
                if(sprt != null)
                    sprt.color = new Color(sprt.color.r, sprt.color.g, sprt.color.b, alpha);
                tk2dTextMesh txt = go.GetComponent<tk2dTextMesh>();
                if(txt != null)
                    txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);
            }, true);
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
        if(objectposes.front.transform.childCount > 0) {
            Destroy(objectposes.front.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Relabels the faces after a -90 degree turn: top becomes front, back becomes top, bottom
    /// becomes back, and the old front becomes bottom.
    /// </summary>
    private void SortWordMeshes(){
        GameObject temp = null;
        temp = objectposes.front;
        objectposes.front = objectposes.top;
        objectposes.top = objectposes.back;
        objectposes.back = objectposes.bottom;
        objectposes.bottom = temp;
    }
}
