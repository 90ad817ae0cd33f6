/*
 * Controls the left and right arrows of the map select menu, which sit under a parent that has a
 * MapSelectMenu. Releasing an arrow calls Move on that menu, passing true for left and false for
 * right, and plays a swipe sound. The buttons' resting positions are recorded on the first press,
 * or on Off if no press has happened yet. On re-enables the buttons and starts Showing, which
 * fades the arrows in while sliding them back to those positions. Off clears allowPlay, which ends
 * a running Showing, and puts the buttons back at rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSelectMenuSwitchControl : MonoBehaviour
{
    public tk2dUIItem leftBtn;
    public tk2dUIItem rightBtn;
    public float fadeTime;

    private MapSelectMenu previewMenuElements;
    private tk2dSprite leftSprite;
    private tk2dSprite rightSprite;
    private List<GameObject> elements;
    private bool Init;
    /// <summary>
    /// Resting local positions: index 0 is the left button and index 1 is the right button.
    /// </summary>
    private Vector3[] startPositions = new Vector3[2];
    /// <summary>
    /// SmoothDamp velocities that carry over between frames and across runs of Showing.
    /// </summary>
    private float[] velo = new float[2];
    private Vector3[] veloV3 = new Vector3[2];
    private bool allowPlay = true;

    private void Start()
    {
        previewMenuElements = transform.parent.GetComponent<MapSelectMenu>();
        leftBtn.OnDown += OnLeftBtnDown;
        rightBtn.OnDown += OnRightBtnDown;
        leftBtn.OnUp += OnLeftBtnUp;
        rightBtn.OnUp += OnRightBtnUp;
        leftSprite = leftBtn.GetComponentInChildren<tk2dSprite>();
        rightSprite = rightBtn.GetComponentInChildren<tk2dSprite>();
    }

    private void OnLeftBtnDown()
    {
        elements = previewMenuElements.GetElements();

        // Only the first press records the resting positions, while the buttons are still where
        // the scene placed them.
        if (!Init)
        {
            startPositions[0] = leftBtn.transform.localPosition;
            startPositions[1] = rightBtn.transform.localPosition;
            Init = true;
        }
    }

    private void OnLeftBtnUp()
    {
        previewMenuElements.Move(true);
        Sounds.menu.PlaySound("swipe");
    }

    private void OnRightBtnDown()
    {
        elements = previewMenuElements.GetElements();

        if (!Init)
        {
            startPositions[0] = leftBtn.transform.localPosition;
            startPositions[1] = rightBtn.transform.localPosition;
            Init = true;
        }
    }

    private void OnRightBtnUp()
    {
        previewMenuElements.Move(false);
        Sounds.menu.PlaySound("swipe");
    }

    private void SetBtnsInvisible()
    {
        // Before any press has set Init, the sprites keep their current alpha.
        if (Init)
        {
            leftSprite.color = new Color(leftSprite.color.r, leftSprite.color.g, leftSprite.color.b, 0f);
            rightSprite.color = new Color(rightSprite.color.r, rightSprite.color.g, rightSprite.color.b, 0f);
        }
    }

    public void Off()
    {
        allowPlay = false;
        SetBtnsInvisible();

        leftBtn.collider.enabled = false;
        rightBtn.collider.enabled = false;

        if (!Init)
        {
            // Init stays false here, so every call to Off records positions again until the first
            // press.
            startPositions[0] = leftBtn.transform.localPosition;
            startPositions[1] = rightBtn.transform.localPosition;
        }
        else
        {
            // Snaps the buttons back, undoing any offset a stopped Showing left behind.
            leftBtn.transform.localPosition = startPositions[0];
            rightBtn.transform.localPosition = startPositions[1];
        }
    }

    public void On()
    {
        allowPlay = true;
        SetBtnsInvisible();

        leftBtn.collider.enabled = true;
        rightBtn.collider.enabled = true;

        StartCoroutine(Showing());
    }

    private IEnumerator Showing()
    {
        // Each arrow starts 15 units toward the centre, with the left moved right and the right
        // moved left, and then slides outward to rest.
        Vector3 offset = new Vector3(15f, 0f, 0);
        leftBtn.transform.localPosition += offset;
        rightBtn.transform.localPosition -= offset;

        var time = 0f;
        while (time < fadeTime)
        {
            if (!allowPlay)
            {
                break;
            }
            // The smoothing time is the time left, so it shrinks every frame: with fadeTime 0.5
            // and 0.2 seconds gone, it is 0.3.
            leftSprite.color = new Color(leftSprite.color.r, leftSprite.color.g, leftSprite.color.b, Mathf.SmoothDamp(leftSprite.color.a, 1f, ref velo[0], (fadeTime - time)));
            rightSprite.color = new Color(rightSprite.color.r, rightSprite.color.g, rightSprite.color.b, Mathf.SmoothDamp(rightSprite.color.a, 1f, ref velo[1], (fadeTime - time)));

            leftBtn.transform.localPosition = Vector3.SmoothDamp(leftBtn.transform.localPosition, startPositions[0], ref veloV3[0], (fadeTime - time));
            rightBtn.transform.localPosition = Vector3.SmoothDamp(rightBtn.transform.localPosition, startPositions[1], ref veloV3[1], (fadeTime - time));

            // Waits one frame, then adds that frame's deltaTime.
            yield return 0;

            time += Time.deltaTime;
        }
    }
}
