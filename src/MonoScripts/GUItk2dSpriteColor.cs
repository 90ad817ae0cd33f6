/*
 * Applies the public color to the sibling tk2dSprite in Awake and again every frame, so changes to
 * it show at once.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class GUItk2dSpriteColor : MonoBehaviour
{
    private tk2dSprite sprt;
    public Color color;

    // Use this for initialization
    void Awake()
    {
        sprt = GetComponent<tk2dSprite>();
        sprt.color = color;
    }

    void Update()
    {
        sprt.color = color;
    }
}
