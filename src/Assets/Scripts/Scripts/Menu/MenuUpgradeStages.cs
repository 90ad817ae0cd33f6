/*
 * A left/right stepper for the upgrade stage number. Arrow clicks move the stage by one; SetStage
 * clamps it to 1..maxStage, hides the arrow at each end, shows the value with two digits and can
 * raise OnStageChange.
 */
using System;
using UnityEngine;

public class MenuUpgradeStages : MonoBehaviour
{
    public delegate void OnStageChangeDelegate(int currentStage);

    public OnStageChangeDelegate OnStageChange;
    public tk2dTextMesh valueText;
    public tk2dUIItem leftBtn;
    public tk2dUIItem rightBtn;
    public int stage;
    public int maxStage;

    private int oldStage;
    float leftSpace = 70;

    void Start()
    {
        // Sets x to -(xMax - leftSpace); with xMax 512 that is -442.
        this.transform.localPosition = new Vector3(
            (tk2dCamera.Instance.ScreenExtents.xMax - leftSpace) * -1, this.transform.localPosition.y, this.transform.localPosition.z);

        this.leftBtn.OnClick += OnLeftClick;
        this.rightBtn.OnClick += OnRightClick;

        // Effectively unbounded until other code lowers it.
        this.maxStage = 999999;

        oldStage = this.stage;
        this.SetStage(this.stage, false);
    }

    void OnLeftClick()
    {
        this.SetStage(this.stage - 1, true);
    }

    void OnRightClick()
    {
        this.SetStage(this.stage + 1, true);
    }

    public void SetStage(int value, bool castevent)
    {
        stage = value;
        if (this.stage < 1)
            this.stage = 1;

        if (this.stage > this.maxStage)
            this.stage = this.maxStage;

        if (this.stage == 1)
            this.leftBtn.gameObject.SetActive(false);

        if (this.stage > 1 && this.leftBtn.gameObject.activeSelf == false)
            this.leftBtn.gameObject.SetActive(true);

        if (this.stage == this.maxStage)
            this.rightBtn.gameObject.SetActive(false);

        if (this.stage < this.maxStage && this.rightBtn.gameObject.activeSelf == false)
            this.rightBtn.gameObject.SetActive(true);

        // Two-digit padding, so 7 is shown as "07".
        this.valueText.text = string.Format("{0:00}", this.stage);
        this.valueText.Commit();

        // Fires only when the clamped value changed and castevent is true; pressing left at stage
        // 1 clamps back to 1 and raises nothing.
        if (Math.Abs(stage - oldStage) >= 1 && castevent)
            if (OnStageChange != null)
                OnStageChange(this.stage);

        oldStage = this.stage;
    }
}
