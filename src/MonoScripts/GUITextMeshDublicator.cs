/*
 * Makes a child copy of the attached text mesh with an offset and its own color. It keeps the
 * copy's text and alpha in step through the source mesh's change events. Start can wait for the
 * end of the frame, then subscribes, clones and places the copy, and disables the copy's own
 * duplicator. Update reapplies the offset every frame.
 */
using System.Collections;
using UnityEngine;

public class GUITextMeshDublicator : MonoBehaviour {

    tk2dTextMesh currentMesh;
    tk2dTextMesh dublicatedMesh;

    public Vector3 offset = new Vector3(2, -2, 1);
    public Color dublicatedColor = new Color(0, 0, 0, 1);
    public bool waitframe = true;

	// Use this for initialization
    private IEnumerator Start () {

        if (waitframe)
        {
            yield return new WaitForEndOfFrame();   
        }


	    currentMesh = GetComponent<tk2dTextMesh>();
	    currentMesh.OnTextChange += OnTextChange;
        currentMesh.OnColorChange += OnColorChange;

        // Instantiate clones the whole GameObject, including this component, so the copy's
        // duplicator is disabled below.
        dublicatedMesh = (tk2dTextMesh) Instantiate(currentMesh);
        dublicatedMesh.transform.parent = currentMesh.transform;
        dublicatedMesh.transform.localPosition = offset;
        dublicatedMesh.transform.rotation = currentMesh.transform.rotation;
        dublicatedMesh.transform.localScale = Vector3.one;

        dublicatedMesh.color = dublicatedColor;
        dublicatedMesh.text = currentMesh.text;
        dublicatedMesh.Commit();

        dublicatedMesh.GetComponent<GUITextMeshDublicator>().enabled = false;

        try
        {
            dublicatedMesh.GetComponent<GUITextPosCorrection>().enabled = false;
        }
        catch { }
        OnTextChange();
        OnColorChange();
	}
	
	// Update is called once per frame
	void Update () {
        // The copy is null until Start has created it, which happens after a frame end when
        // waitframe is set.
        if (dublicatedMesh != null)
        {
            dublicatedMesh.transform.localPosition = offset;
        }
	}

    void OnTextChange()
    {
        dublicatedMesh.text = currentMesh.text;
        dublicatedMesh.Commit();
    }

    void OnColorChange()
    {
        // Only alpha follows the source. The copy keeps the RGB from dublicatedColor.
        dublicatedMesh.color = new Color(dublicatedMesh.color.r, dublicatedMesh.color.g, dublicatedMesh.color.b, currentMesh.color.a);
        dublicatedMesh.Commit();
    }

    void OnDestroy()
    {
        if (currentMesh != null)
        {
            currentMesh.OnTextChange -= OnTextChange;
        }
    }

}
