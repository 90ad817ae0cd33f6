/*
 * Tints a sprite with downColor while this object's UI item is pressed and with upColor otherwise.
 */
using UnityEngine;


public class GUIUpDownSpriteColorButton : MonoBehaviour
{
    public tk2dBaseSprite sprite;

    public Color upColor;
    public Color downColor;

	// Use this for initialization
	void Start () {
	    // Sets the up color before any press, so the sprite starts in the released state.
	    sprite.color = upColor;
	    GetComponent<tk2dUIItem>().OnDown += OnDown;
        GetComponent<tk2dUIItem>().OnUp += OnUp;
	}
	
    void OnDown()
    {
        sprite.color = downColor;
    }

    void OnUp()
    {
        sprite.color = upColor;
    }
}
