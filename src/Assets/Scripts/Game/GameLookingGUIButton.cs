/*
 * Stretches this object's box collider to twice the GUI camera's screen extents; for screens at
 * least 0.75 high per unit width, such as 4:3, it moves the shoot button to x -248 and scales the
 * scope button to 0.6676 instead of -425 and 0.75.
 */
using UnityEngine;

public class GameLookingGUIButton : MonoBehaviour {

    public GameObject shootButton;
    public GameObject scopeButton;

    void Start()
    {
        var box = GetComponent<BoxCollider>();
        var tk2dCam = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
        box.size = new Vector3(tk2dCam.ScreenExtents.xMax * 2, tk2dCam.ScreenExtents.yMax * 2, box.size.z);
        var localPosShootButton = -425;
        var scaleScopeButton = 0.75f;
        if (((float)Screen.height / (float)Screen.width) >= 0.75)
        {
            localPosShootButton = -248;
            scaleScopeButton = 0.6676f;
        }
        shootButton.transform.localPosition = new Vector3(localPosShootButton, shootButton.transform.localPosition.y, shootButton.transform.localPosition.z);
        scopeButton.transform.localScale = new Vector3(scaleScopeButton, scaleScopeButton, scopeButton.transform.localScale.z);
    }
}
