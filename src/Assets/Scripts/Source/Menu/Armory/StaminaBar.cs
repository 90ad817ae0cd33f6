/*
 * Lights up to ten bars for the whole part of Stamina.Value; Start draws them once, and Update
 * redraws when the value differs from the floored value cached the frame before.
 */
using UnityEngine;

public class StaminaBar : MonoBehaviour {

    int oldValue = 0;
    public Transform[] fillBars = new Transform[10];

    // Use this for initialization
    void Start()
    {
        oldValue = (int)System.Math.Floor(Stamina.Value);
        SetBars();
    }

    // Update is called once per frame
    void Update()
    {
        if (oldValue != Stamina.Value)
        {
            SetBars();
        }
        oldValue = (int)System.Math.Floor(Stamina.Value);
    }

    public void SetBars()
    {
        for (int i = 0; i < 10; i++)
        {
            if (fillBars[i] == null) continue;
            // A value of 3.7 floors to 3, so bars 0 to 2 show and 3 to 9 hide.
            if (i < System.Math.Floor(Stamina.Value))
            {
                fillBars[i].renderer.enabled = true;
            }
            else
            {
                fillBars[i].renderer.enabled = false;
            }
        }
    }
}
