/*
 * Tints a lock badge's icon and text while the badge exists and, every frame, places it at twice
 * its parent's BoxCollider center. On destroy, the icon and text get their normal colors back.
 */
using UnityEngine;

public class MenuBottomLockBtn : MonoBehaviour
{
    private BoxCollider box;

    public Color textColor;
    public Color iconColor;

    public tk2dSprite icon;
    public tk2dTextMesh text;

	public Color normaltextColor;
	public Color normaliconColor;

    void Start()
    {
        Setup();
    }

    public void Setup()
    {
        box = transform.parent.GetComponent<BoxCollider>();
        // Without a parent BoxCollider, Setup leaves the colors untouched and Update does nothing.
        if (box == null)
        {
            if(SniperArena.APP_DEBUGMODE)
            {
                Debug.LogWarning("Box collider not found");
            }
            return;
        }

        if(icon != null)
        {
            icon.color = iconColor;
        }

        if(text != null)
        {
            text.color = textColor;
        }

        // Calls Update directly so the badge is placed at once rather than on the next frame.
        Update();
    }

    void Update()
    {
        if(box == null)
            return;

        transform.localPosition = new Vector3(box.center.x * 2, box.center.y * 2, transform.localPosition.z);
    }

    void OnDestroy()
    {
        if(icon != null)
        {
            icon.color = normaliconColor;
        }
        
        if(text != null)
        {
			text.color = normaltextColor;
       }
    }
}
