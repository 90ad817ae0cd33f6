/*
 * Drags a content transform along one axis while a finger or the mouse holds the scroll area, then
 * lets it coast and eases it back inside the min/max bounds. Start hooks the area's down and up
 * events. Down records the finger id and up resets it to -1, and Update reads that id to choose
 * between dragging and coasting. During a drag, each frame's pointer delta is scaled by
 * sensitivity, a fixed 2.2 boost and a resolution factor, and becomes the velocity. After release,
 * SmoothDamp decays that velocity and pulls any overshoot back to the nearest bound.
 */
using UnityEngine;

public class GUIScroll : MonoBehaviour
{
    public enum Axies { horizontal, vertical }
    public Axies axis;

    public Vector2 sensitivity = Vector2.one;
    public Vector2 input = Vector2.zero;

    public tk2dUIItem scrollarea;
    public Transform content;

    public Vector2 minLocalPositions;
    public Vector2 maxLocalPositions;
    public float fadeoutspeed = 3;

    /// <summary>
    /// -1 means no drag is in progress. OnScrollAreaDown sets it and OnScrollAreaUp clears it.
    /// </summary>
    int scrollFingerId = -1;

    Vector2 deltaPosition = new Vector2();
    tk2dUITouch scrollTouch;
    Touch scrollTouchUnity;
    /// <summary>
    /// Per-frame displacement added to content. It is overwritten while dragging and decays after
    /// release.
    /// </summary>
    Vector2 velo = new Vector2();
    Vector2 velospd = Vector2.zero;
    /// <summary>
    /// SmoothDamp speed state for the spring-back toward the bounds, kept apart from velospd, which
    /// drives the velocity decay.
    /// </summary>
    Vector2 velospdtonormal = Vector2.zero;

    /// <summary>
    /// Pointer position from the previous frame. Vector2.zero means there is no sample yet, so the
    /// first frame of a drag adds no delta.
    /// </summary>
    Vector2 positionTouchOnScreen = new Vector2();

    Vector2 screenSize;


    /// <summary>
    /// The screen factor is 1 at the smaller size and 0 at the larger size before clamping.
    /// </summary>
    Vector2 minScreenSize = new Vector2(800, 400);
    Vector2 maxScreenSize = new Vector2(2560, 1600);

    Vector2 addSensitivityViaScreen;
    Vector2 addSensitivity;
    Vector2 addToAddSensitivityViaScreen;

    // Use this for initialization
    void Start()
    {
        scrollarea.OnDownUIItem += OnScrollAreaDown;
        scrollarea.OnUp += OnScrollAreaUp;

        addSensitivity = new Vector2(2.2f, 2.2f);
        addToAddSensitivityViaScreen = new Vector2(0.39f, 0.39f);
        addSensitivityViaScreen = Vector2.one;
        // Read once here. SetAddSensetivityViaScreen reuses it on every drag frame.
        screenSize = tk2dCamera.Instance.TargetResolution;
    }

    void OnScrollAreaDown(tk2dUIItem item)
    {
        scrollTouch = item.Touch;
        scrollFingerId = scrollTouch.fingerId;
        // Zeroing the decay speed lets the coast after this drag start SmoothDamp from rest.
        velospd = Vector2.zero;
    }

    void OnScrollAreaUp()
    {
        scrollFingerId = -1;
    }

    // Update is called once per frame
    void Update()
    {

        if (scrollFingerId != -1)
        {
            if (SniperArena.inputType == SniperArena.InputType.mouse)
            {
                Vector2 currentPositionTouchOnScreen = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                SetAddSensetivityViaScreen();
                if (positionTouchOnScreen != Vector2.zero)
                {
                    // Negating previous-minus-current gives current-minus-previous, so the content
                    // moves the same way as the pointer.
                    deltaPosition = positionTouchOnScreen - currentPositionTouchOnScreen;
                    deltaPosition.x *= -1;
                    deltaPosition.y *= -1;

                    // For example, with sensitivity 1, boost 2.2 and factor 1, a 10-pixel move to
                    // the right gives input.x = 22.
                    input.x = deltaPosition.x * sensitivity.x * addSensitivity.x * addSensitivityViaScreen.x;
                    input.y = deltaPosition.y * sensitivity.y * addSensitivity.y * addSensitivityViaScreen.y;
                }
                positionTouchOnScreen = currentPositionTouchOnScreen;
            }
            else if (SniperArena.inputType == SniperArena.InputType.mobile)
            {
                // Finds the touch with the recorded finger id. If none matches, scrollTouchUnity
                // keeps last frame's touch, so the delta comes out zero.
                foreach (Touch t in Input.touches)
                {
                    if (scrollFingerId == t.fingerId)
                    {
                        scrollTouchUnity = t;
                        break;
                    }
                }
                SetAddSensetivityViaScreen();
                if (positionTouchOnScreen != Vector2.zero)
                {
                    deltaPosition = positionTouchOnScreen - scrollTouchUnity.position;
                    deltaPosition.x *= -1;
                    deltaPosition.y *= -1;

                    input.x = deltaPosition.x * sensitivity.x * addSensitivity.x * addSensitivityViaScreen.x;
                    input.y = deltaPosition.y * sensitivity.y * addSensitivity.y * addSensitivityViaScreen.y;
                }
                positionTouchOnScreen = scrollTouchUnity.position;
            }

            // While dragging, velocity equals this frame's scaled delta, so release hands the last
            // delta to the coast.
            velo.x = input.x;
            velo.y = input.y;
        }
        else
        {
            // Clearing the stored position makes the next drag skip its first delta.
            positionTouchOnScreen = Vector2.zero;
            input.x = 0;
            input.y = 0;
            // Eases velo toward zero with a smooth time of fadeoutspeed times deltaTime. velospd
            // carries the speed between frames.
            velo.x = Mathf.SmoothDamp(velo.x, 0, ref velospd.x, fadeoutspeed * Time.deltaTime);
            velo.y = Mathf.SmoothDamp(velo.y, 0, ref velospd.y, fadeoutspeed * Time.deltaTime);
        }
        // Only the configured axis moves.
        content.localPosition = new Vector3(
            axis == Axies.horizontal ? content.localPosition.x + velo.x : content.localPosition.x,
            axis == Axies.vertical ? content.localPosition.y + velo.y : content.localPosition.y,
            content.localPosition.z);

        if (axis == Axies.horizontal)
        {
            if (minLocalPositions.x <= content.localPosition.x && content.localPosition.x <= maxLocalPositions.x)
            {
                // Inside the bounds, the spring-back speed is reset so the next overshoot starts
                // from rest.
                velospdtonormal = Vector2.zero;
            }
            else
            {
                // Spring-back runs only after release. Coasting velo is still added above, so both
                // act until velo decays.
                if (scrollFingerId == -1)
                {
                    if (content.localPosition.x < minLocalPositions.x)
                    {
                        // Half the coast smooth time makes the return quicker than the decay.
                        content.localPosition = new Vector3(Mathf.SmoothDamp(content.localPosition.x, minLocalPositions.x, ref velospdtonormal.x, fadeoutspeed / 2 * Time.deltaTime), content.localPosition.y, content.localPosition.z);
                    }
                    else
                    {
                        if (content.localPosition.x > maxLocalPositions.x)
                        {
                            content.localPosition = new Vector3(Mathf.SmoothDamp(content.localPosition.x, maxLocalPositions.x, ref velospdtonormal.x, fadeoutspeed / 2 * Time.deltaTime), content.localPosition.y, content.localPosition.z);
                        }
                    }
                }
            }

        }

        // Mirrors the horizontal block on y.
        if (axis == Axies.vertical)
        {
            if (minLocalPositions.y <= content.localPosition.y && content.localPosition.y <= maxLocalPositions.y)
            {
                velospdtonormal = Vector2.zero;
            }
            else
            {
                if (scrollFingerId == -1)
                {
                    if (content.localPosition.y < minLocalPositions.y)
                    {
                        content.localPosition = new Vector3(content.localPosition.x, Mathf.SmoothDamp(content.localPosition.y, minLocalPositions.y, ref velospdtonormal.y, fadeoutspeed / 2 * Time.deltaTime), content.localPosition.z);
                    }
                    else
                    {
                        if (content.localPosition.y > maxLocalPositions.y)
                        {
                            content.localPosition = new Vector3(content.localPosition.x, Mathf.SmoothDamp(content.localPosition.y, maxLocalPositions.y, ref velospdtonormal.y, fadeoutspeed / 2 * Time.deltaTime), content.localPosition.z);
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Maps screen size linearly from 1 at 800x400 to 0 at 2560x1600, then clamps the result to
    /// [0.39, 1]. For example, width 1680 gives -880 / -1760 = 0.5, and width 2400 gives about
    /// 0.09, which is raised to 0.39.
    /// </summary>
    public void SetAddSensetivityViaScreen()
    {
        addSensitivityViaScreen.x = (screenSize.x - maxScreenSize.x) / (minScreenSize.x - maxScreenSize.x);
        addSensitivityViaScreen.y = (screenSize.y - maxScreenSize.y) / (minScreenSize.y - maxScreenSize.y);
        if (addSensitivityViaScreen.x > 1)
        {
            addSensitivityViaScreen.x = 1;
        }
        if (addSensitivityViaScreen.y > 1)
        {
            addSensitivityViaScreen.y = 1;
        }
        if (addSensitivityViaScreen.x < addToAddSensitivityViaScreen.x)
        {
            addSensitivityViaScreen.x = addToAddSensitivityViaScreen.x;
        }
        if (addSensitivityViaScreen.y < addToAddSensitivityViaScreen.y)
        {
            addSensitivityViaScreen.y = addToAddSensitivityViaScreen.y;
        }
    }


}
