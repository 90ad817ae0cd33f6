/*
 * Drop-down selector. Clicking the drop button expands the mask and background to show every
 * element. Clicking an element swaps it into the top slot, collapses the list and passes the
 * element's stored values to OnSelect. Init wires the button and element clicks once and is also
 * called from OnDrop, so a drop before Start still works. state guards both directions, so opening
 * or closing twice does nothing.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUISelector : MonoBehaviour
{
    public enum States { closed, opened }
    public States state;

    public tk2dSlicedSprite background;
    public float contentheight = 120;
    public List<GUISelectorElement> elements;
    public tk2dUIItem dropButton;
    public tk2dUIMask mask;

    public delegate void OnSelectDgt(int intV, float floatV, string stringV, GameObject gameobjV, Object objV);
    public OnSelectDgt OnSelect;

    private GUISelectorElement firstelement;
    private bool inited;


    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        if (inited)
        {
            return;
        }
        // With fewer than two elements, Init returns before setting inited. It is then retried on
        // each later call, and no clicks are wired.
        if (elements.Count < 2)
        {
            if (SniperArena.APP_DEBUGMODE)
            {
                Debug.LogWarning("Elements less than 2");
            }
            return;
        }
        // Tracks whichever element occupies the top slot. OnElementClick updates it after each
        // swap.
        firstelement = elements[0];

        dropButton.OnClick += OnDrop;


        foreach (var element in elements)
        {
            var item = element.GetComponent<tk2dUIItem>();
            // Elements without a tk2dUIItem are shown but cannot be picked.
            if (item == null)
            {
                continue;
            }
            item.OnClickUIItem += OnElementClick;
        }

        inited = true;
    }

    public void OnDrop()
    {
        Init();

        if (state == States.closed)
        {
            //change transform (drop button);
            dropButton.transform.Rotate(0, 0, 180);

            //lock x2 click button :) pic
            dropButton.collider.enabled = false;

            //change mask size;
            mask.size = new Vector2(mask.size.x, 0);
            mask.Build();

            //change size background
            background.dimensions = new Vector2(background.dimensions.x, contentheight * elements.Count);

            //&& text
            background.transform.GetChild(0).GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(background.dimensions.x, contentheight * elements.Count);

            state = States.opened;
        }
    }

    void Close()
    {
        if (state == States.opened)
        {
            //change transform (drop button);
            dropButton.transform.Rotate(0, 0, 180);

            //unlock click button
            dropButton.collider.enabled = true;

            //change mask size;
            mask.size = new Vector2(mask.size.x, (float)(elements.Count * contentheight - contentheight));
              // For example, with contentheight 120 and 4 elements, closing sets the mask to 360
              // and the background to 120. Opening sets the mask to 0 and the background to 480.
              mask.Build();

            //change size background
            background.dimensions = new Vector2(background.dimensions.x, contentheight);

            //&& text
            background.transform.GetChild(0).GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(background.dimensions.x, contentheight);

            state = States.closed;
        }
    }

    public void OnElementClick(tk2dUIItem item)
    {
        if (state == States.opened)
        {
            var element = item.GetComponent<GUISelectorElement>();

            // The picked element and the current first element exchange local positions, which
            // puts the pick in the top slot.
            var uselesscache = TransformUtils.Clone(firstelement.transform);
            firstelement.transform.localPosition = element.transform.localPosition;
            element.transform.localPosition = uselesscache.localPosition;
            firstelement = element;

            // Close runs before OnSelect, so a handler sees the collapsed state.
            Close();

            if (OnSelect != null)
            {
                OnSelect(element.intValue, element.floatValue, element.stringValue, element.gameObjectValue, element.objectValue);
            }
        }
    }
}

/// <summary>
/// Holds the values passed to OnSelect when this element is picked.
/// </summary>
public class GUISelectorElement : MonoBehaviour
{
    public int intValue;
    public float floatValue;
    public string stringValue;
    public GameObject gameObjectValue;
    public Object objectValue;
}
