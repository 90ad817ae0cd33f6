/*
 * Rebuilds the attached text mesh only when the public value has changed. The value is shown as
 * plain text or with grouped number formatting, followed by addword.
 */
using UnityEngine;

public class GUINumberAnimator : MonoBehaviour
{
    public float value;
    public bool isNumberFormat;
    public string addword;

    private tk2dTextMesh textMesh;
    /// <summary>
    /// Starts at -1 so the first Update renders, unless value is also -1.
    /// </summary>
    private float oldvalue = -1;
    // Use this for initialization
    void Start()
    {
        textMesh = GetComponent<tk2dTextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (oldvalue != value)
        {

            if (!isNumberFormat)
            {
                textMesh.text = value.ToString() + addword;
            }
            else
            {
                textMesh.text = value.ToString("n", Util.GetNumberFormat()) + addword;
            }
            textMesh.Commit();
            oldvalue = value;
        }
    }
}
