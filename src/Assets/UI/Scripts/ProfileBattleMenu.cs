/*
 * Lists the player's last battles in a scrollable area. OnEnable clears old rows and starts
 * GetItems, which shows the loading object, waits a quarter second, then calls OnGetItems.
 * OnGetItems builds one prefab row per battle in PlayerProfile.last_battles, initialises the
 * template element and swaps loading for content. The inprocess flag stops a second load from
 * starting while one is pending. Refresh polls each second until updateTime passes, then rebuilds
 * the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ProfileBattleMenu : MonoBehaviour
{
    public GameObject loadinggo;
    public Transform spiner;

    public GameObject contentgo;
    public GameObject battleprefab;

    public tk2dUIScrollableArea scroll;
    public tk2dSlicedSprite border;
    public GameObject baseBattleElement;

    bool inprocess;

    long updateTime;

    private void OnEnable()
    {
        Reset();
        On();
    }

    public void On()
    {
        StartCoroutine(GetItems());
        // This runs after GetItems reaches its first wait, so by the time OnGetItems checks
        // updateTime, it is long.MaxValue and Refresh is not started.
        updateTime = long.MaxValue;     
    }

    public void Reset()
    {
        // Children are gathered into a list first and destroyed afterwards, so the loop never
        // walks a transform hierarchy that is being changed.
        var children = new List<GameObject>();
        foreach (Transform child in scroll.contentContainer.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => Destroy(child));


        loadinggo.SetActive(true);
        contentgo.SetActive(false);
    }

    private void OnDisable()
    {
        StopCoroutine("GetItems");       
        // Clearing the flag lets the next OnEnable start a fresh load even if the last one was cut
        // off mid-wait.
        inprocess = false;
    }

    IEnumerator GetItems()
    {
        if(!inprocess)
        {
            inprocess = true;
            loadinggo.SetActive(true);
            contentgo.SetActive(false);
            yield return new WaitForSeconds(0.25f);
            OnGetItems();
        }
    }    

    void OnGetItems()
    {        
        try
        {
            float Xkoef;
            int count = 0;
            List<PlayerProfile.Battle> battles = new List<PlayerProfile.Battle>();
            battles = PlayerProfile.last_battles;

            tk2dCamera guicamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
            Xkoef = ((guicamera.ScreenExtents.xMax * 2) - 96) / 1900;
            foreach (PlayerProfile.Battle battle in battles)
            {
                
                GameObject go = Instantiate(battleprefab) as GameObject;
                go.transform.parent = scroll.contentContainer.transform;
                // Row n sits at y = -113.4·n, so the third battle (count 2) lands at -226.8.
                go.transform.localPosition = new Vector3(0, count * 113.4f * (-1), 0);
                BattleHistoryElement battleHistoryElement = go.GetComponent<BattleHistoryElement>();
                battleHistoryElement.border = border;
                battleHistoryElement.Init(count);
                count++;
            }            
            BattleHistoryElement battleHistoryElementTemplate = baseBattleElement.GetComponent<BattleHistoryElement>();
            battleHistoryElementTemplate.border = border;
            battleHistoryElementTemplate.Init(0);


            loadinggo.SetActive(false);
            contentgo.SetActive(true);

            if (count > 0)
            {
                // This runs only when at least one row was built, and it adds 283.5 units to the
                // measured content length.
                scroll.ContentLength = scroll.MeasureContentLength() + 283.5f;
                scroll.Value = 1;     
                scroll.contentContainer.transform.localPosition = new Vector3(0, 00, 32);
            }

            if (updateTime != long.MaxValue)
            {
                StartCoroutine("Refresh");
            }
        }
        catch (Exception)
        {
        }
        // The flag is reset after the catch too, so a failed build still frees the menu for the
        // next load.
        inprocess = false;
    }

    void Update()
    {
        // Turns the spinner 75 degrees per second around z, scaled by frame time.
        spiner.Rotate(new Vector3(0, 0, 75 * Time.deltaTime));
    }

    IEnumerator Refresh()
    {
        yield return new WaitForSeconds(1);
        // Reschedules itself every second until UTC seconds reach updateTime, then clears and
        // reloads.
        if (Util.GetUTCUnixTimeSecsLikeInt() < updateTime)
        {
            StartCoroutine("Refresh");
        }
        else
        {
            Reset();
            On();
        }
    }

}
