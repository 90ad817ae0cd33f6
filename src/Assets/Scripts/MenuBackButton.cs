/*
 * Turns the attached tk2dUIItem's release into the static OnClick event, and makes Escape simulate
 * a click while the button's object is active.
 */
using UnityEngine;
using System;

public class MenuBackButton : MonoBehaviour
{
    public static Action OnClick;

    tk2dUIItem btn;

    void Start()
    {
        btn = GetComponent<tk2dUIItem>();
        btn.OnUp += OnUp;
    }

    void OnUp()
    {
        if (OnClick != null)
            OnClick();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && btn.gameObject.activeSelf)
        {
            btn.SimulateClick();
        }
    }
}
