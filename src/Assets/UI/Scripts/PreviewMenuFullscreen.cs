/*
 * Toggles a preview element between its normal layout and a fullscreen view, animating each change
 * frame by frame. A click on this object's tk2dUIItem runs OnFullscreen, which moves the state
 * into toFullScreen or toNormal and hides or prepares the surrounding objects. Update then eases
 * the top menu, the bottom menu, this transform and the 3D element toward their targets, and once
 * the top menu arrives it snaps everything and settles into fullscreen or normal. Escape in
 * fullscreen or toFullScreen skips the animation and restores the normal layout at once. On and
 * Off separately show or hide the border and icon, with On fading them in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreviewMenuFullscreen : MonoBehaviour {
    /// <summary>
    /// Normal and fullscreen are resting states; toFullScreen and toNormal are animated by Update,
    /// and OnFullscreen changes no state while in them.
    /// </summary>
    public enum States {
        normal,
        toFullScreen,
        fullscreen,
        toNormal
    }
    [HideInInspector]
    public States state = States.normal;
    public Transform topMenuControl;
    public Transform bottomMenuControl;
    public GameObject header;
    [SerializeField]
    private GameObject m_Description;
    public List<GameObject> offObjects;
    public tk2dSlicedSprite elementBorder;
    public float fadeTime;
    public float fullScreenTime;
    public Transform element3D;
    public Vector3 element3Dscale;
    public Menu3DElementInputRotate inputRotate;
    private tk2dSlicedSprite border;
    private tk2dSprite icon;
    private tk2dUIItem button;
    public Color borderColor;
    private tk2dCamera guicamera;
    
    private Vector3 startPos;    
    private Color startElementBorderColor;
    private Vector3 colliderElementBorderSize;

    /// <summary>
    /// SmoothDamp velocities: slots 0 and 1 belong to the border and icon fade in Showing, and
    /// slots 2 to 6 to the fullscreen transitions in Update, so the two animations keep separate
    /// speeds.
    /// </summary>
    private float[] velo = new float[7];
    /// <summary>
    /// Cleared by Off so that a running Showing fade stops on its next frame.
    /// </summary>
    private bool allowPlay = true;

    /// <summary>
    /// Copy of the bottom menu's transform taken in Awake; its localPosition.y is the rest height
    /// the bottom menu returns to and the base for the fullscreen target 255 below it.
    /// </summary>
    private TransformData bottomMenuControl_;

	private void Awake ()
    {
        bottomMenuControl_ = TransformUtils.Clone(bottomMenuControl);
        
        button = GetComponent<tk2dUIItem>();
        button.OnClick += OnFullscreen;

        // Only direct children named exactly Border and Icon are picked up; On and Off use both
        // without a null check.
        foreach (var child in transform)
        {
            if (((Transform)child).name == "Border")
            {
                border = ((Transform)child).GetComponent<tk2dSlicedSprite>();
            }
            if (((Transform)child).name == "Icon")
            {
                icon = ((Transform)child).GetComponent<tk2dSprite>();
            }
        }

        guicamera = tk2dCamera.Instance;
        
        // Zero marks a value as not captured yet; OnFullscreen records the real start position and
        // collider size on a click that finds them zero.
        startPos = Vector3.zero;
        colliderElementBorderSize = Vector3.zero;
    }

    private void OnFullscreen()
    {
        // The hide list is rebuilt on every click, replacing any inspector value: the header, the
        // description, and every child of the grandparent other than this object's parent. The
        // return to normal reactivates whatever the latest list holds.
        offObjects = new List<GameObject>();
        offObjects.Add(header);
        offObjects.Add(m_Description);
        foreach (var child in transform.parent.parent)
        {
            if (((Transform)child).GetInstanceID() != transform.parent.GetInstanceID())
            {
                offObjects.Add(((Transform)child).gameObject);
            } 
        }

        if (startPos == Vector3.zero)
        {
            startPos = transform.localPosition;
        }

        if (colliderElementBorderSize == Vector3.zero)
        {
            colliderElementBorderSize = elementBorder.GetComponent<BoxCollider>().size;
        }
        

        // From normal, hide the surrounding objects, make the element border transparent and block
        // all tk2d UI input until Update finishes the move.
        if (state == States.normal)
        {
            state = States.toFullScreen;
         
            foreach (var obj in offObjects)
            {
                obj.SetActive(false);
            }

            startElementBorderColor = elementBorder.color;
            elementBorder.color = new Color(startElementBorderColor.r, startElementBorderColor.g, startElementBorderColor.b, 0);                       

            tk2dUIManager.Instance.InputEnabled = false;
            Sounds.gameMenu.PlaySound("aim_zoom_in");
            return;
        }

        // From fullscreen, input scaling is turned off, the 3D element is recentred and the border
        // collider gets its recorded size back before Update animates the return; input stays
        // blocked until Update reaches normal.
        if (state == States.fullscreen)
        {
            state = States.toNormal;
            inputRotate.allowScale = false;
            element3D.localPosition = Vector3.zero;
            elementBorder.GetComponent<BoxCollider>().size = colliderElementBorderSize;

            tk2dUIManager.Instance.InputEnabled = false;
            Sounds.gameMenu.PlaySound("aim_zoom_out");
        }
    }

    private void Update()
    {
        // Each frame eases the top menu to y 165, the bottom menu to 255 below its rest height,
        // this transform to xMax - 48 and -yMax - 2 of the camera extents, and the 3D scale to
        // element3Dscale. The smoothing time is fullScreenTime times the frame time, e.g. 10 at 60
        // fps gives about 0.167 s.
        if (state == States.toFullScreen)
        {
            topMenuControl.localPosition = new Vector3(
                topMenuControl.localPosition.x,
                Mathf.SmoothDamp(topMenuControl.localPosition.y, 165, ref velo[2], fullScreenTime * Time.deltaTime),
                topMenuControl.localPosition.z);

            bottomMenuControl.localPosition = new Vector3(
                bottomMenuControl.localPosition.x,
                Mathf.SmoothDamp(bottomMenuControl.localPosition.y, bottomMenuControl_.localPosition.y - 255, ref velo[3], fullScreenTime * Time.deltaTime),
                bottomMenuControl.localPosition.z);

            transform.localPosition = new Vector3(
                Mathf.SmoothDamp(transform.localPosition.x, guicamera.ScreenExtents.xMax - 48, ref velo[4], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(transform.localPosition.y, guicamera.ScreenExtents.yMax * (-1) - 2, ref velo[5], fullScreenTime * Time.deltaTime),
                transform.localPosition.z);

            element3D.localScale = new Vector3(
                Mathf.SmoothDamp(element3D.localScale.x,           element3Dscale.x,    ref velo[6], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(element3D.localScale.y,           element3Dscale.y,    ref velo[6], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(element3D.localScale.z,           element3Dscale.z,    ref velo[6], fullScreenTime * Time.deltaTime));



            // Arrival is judged on the top menu alone: once it is within 1 of 165, every animated
            // value snaps to its target, whatever its own progress.
            if (topMenuControl.localPosition.y >= 164)
            {
                topMenuControl.localPosition = new Vector3(
                    topMenuControl.localPosition.x,
                    165,
                    topMenuControl.localPosition.z);

                bottomMenuControl.localPosition = new Vector3(
                    bottomMenuControl.localPosition.x, 
                    bottomMenuControl_.localPosition.y - 255,
                    bottomMenuControl.localPosition.z);

                transform.localPosition = new Vector3(                    
                    guicamera.ScreenExtents.xMax - 48,
                    guicamera.ScreenExtents.yMax * (-1) - 2,
                    transform.localPosition.z);

                element3D.localScale = element3Dscale;
                element3D.localPosition = Vector3.zero;
                
                // Input scaling starts from the fullscreen scale with its velocity cleared, so no
                // earlier motion carries over.
                inputRotate.deltaScale = element3Dscale.x;
                inputRotate.scaleVelo = Vector3.zero;
                inputRotate.allowScale = true;

                // The collider grows to twice the camera's xMax and yMax extents, keeping its
                // depth; the recorded size is put back on the way out.
                elementBorder.GetComponent<BoxCollider>().size = new Vector3(guicamera.ScreenExtents.xMax * 2, guicamera.ScreenExtents.yMax * 2, elementBorder.GetComponent<BoxCollider>().size.z);
                tk2dUIManager.Instance.InputEnabled = true;
                state = States.fullscreen;
            }
        }

        // Mirror of the fullscreen move: top menu to y 0, bottom menu to its rest height, this
        // transform to startPos and the scale to 1, reusing the same velocity slots.
        if (state == States.toNormal)
        {
            topMenuControl.localPosition = new Vector3(
                topMenuControl.localPosition.x,
                Mathf.SmoothDamp(topMenuControl.localPosition.y, 0, ref velo[2], fullScreenTime * Time.deltaTime),
                topMenuControl.localPosition.z);

            bottomMenuControl.localPosition = new Vector3(
                bottomMenuControl.localPosition.x,
                Mathf.SmoothDamp(bottomMenuControl.localPosition.y, bottomMenuControl_.localPosition.y, ref velo[3], fullScreenTime * Time.deltaTime),
                bottomMenuControl.localPosition.z);

            transform.localPosition = new Vector3(
                Mathf.SmoothDamp(transform.localPosition.x, startPos.x, ref velo[4], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(transform.localPosition.y, startPos.y, ref velo[5], fullScreenTime * Time.deltaTime),
                transform.localPosition.z);


            element3D.localScale = new Vector3(
                Mathf.SmoothDamp(element3D.localScale.x,           1,    ref velo[6], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(element3D.localScale.y,           1,    ref velo[6], fullScreenTime * Time.deltaTime),
                Mathf.SmoothDamp(element3D.localScale.z,           1,    ref velo[6], fullScreenTime * Time.deltaTime));                                                

            // Again only the top menu decides: within 1 of 0, everything snaps and the hidden
            // objects, the border color and UI input are restored.
            if (topMenuControl.localPosition.y <= 1)
            {
                topMenuControl.localPosition = new Vector3(
                    topMenuControl.localPosition.x,
                    0,
                    topMenuControl.localPosition.z);

                bottomMenuControl.localPosition = new Vector3(
                    bottomMenuControl.localPosition.x,
                    bottomMenuControl_.localPosition.y,
                    bottomMenuControl.localPosition.z);

                transform.localPosition = new Vector3(
                    startPos.x,
                    startPos.y,
                    transform.localPosition.z);


                element3D.localScale = Vector3.one;
                inputRotate.deltaScale = 1;
                inputRotate.scaleVelo = Vector3.zero;

                foreach (var obj in offObjects)
                {
                    obj.SetActive(true);
                }

                elementBorder.color = startElementBorderColor;


                tk2dUIManager.Instance.InputEnabled = true;

                state = States.normal;
            }
        }

        // Escape applies the same end state as the return to normal at once, plus the collider
        // reset OnFullscreen would have done; it also lifts the input block set at the start of
        // toFullScreen.
        if (state == States.fullscreen || state == States.toFullScreen)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                inputRotate.allowScale = false;
                elementBorder.GetComponent<BoxCollider>().size = colliderElementBorderSize;

                topMenuControl.localPosition = new Vector3(
                    topMenuControl.localPosition.x,
                    0,
                    topMenuControl.localPosition.z);

                bottomMenuControl.localPosition = new Vector3(
                    bottomMenuControl.localPosition.x,
                    bottomMenuControl_.localPosition.y,
                    bottomMenuControl.localPosition.z);

                transform.localPosition = new Vector3(
                    startPos.x,
                    startPos.y,
                    transform.localPosition.z);


                element3D.localScale = Vector3.one;
                inputRotate.deltaScale = 1;
                inputRotate.scaleVelo = Vector3.zero;

                foreach (var obj in offObjects)
                {
                    obj.SetActive(true);
                }

                elementBorder.color = startElementBorderColor;

                tk2dUIManager.Instance.InputEnabled = true;

                state = States.normal;
            }
        }
    }

    /// <summary>
    /// Makes the button clickable and visible again and fades border and icon in; Off leaves both
    /// alphas at 0, so the fade starts from transparent.
    /// </summary>
    public void On()
    {
        allowPlay = true;
        button.collider.enabled = true;
        border.renderer.enabled = true;
        icon.renderer.enabled = true;
        StartCoroutine(Showing());
    }

    /// <summary>
    /// Hides and disables the button immediately; clearing allowPlay ends any Showing fade still
    /// running.
    /// </summary>
    public void Off()
    {
        allowPlay = false;
        button.collider.enabled = false;
        border.color = new Color(border.color.r, border.color.g, border.color.b, 0);
        border.renderer.enabled = false;
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
        icon.renderer.enabled = false;
    }

    /// <summary>
    /// Fades the border toward borderColor's alpha and the icon toward full alpha for fadeTime
    /// seconds. The smoothing time shrinks as time passes, e.g. fadeTime 0.5 gives 0.5 on the first
    /// frame and 0.3 after 0.2 s. The loop ends without snapping, so the final alpha is wherever
    /// SmoothDamp left it.
    /// </summary>
    IEnumerator Showing()
    {
        float time = 0; 
        while (time < fadeTime)
        {
            if (!allowPlay)
            {
                break; 
            }
            border.color = new Color(border.color.r, border.color.g, border.color.b, Mathf.SmoothDamp(border.color.a, borderColor.a, ref velo[0], fadeTime - time));
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, Mathf.SmoothDamp(icon.color.a, 1, ref velo[1], fadeTime - time));
            yield return 0;
            time += Time.deltaTime;
        }
    }

}
