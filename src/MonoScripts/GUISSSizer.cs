/*
 * Once at start, fits this object's sliced sprite to its text and then fits the parent's box
 * collider to the sprite, so later text changes do not resize either.
 */
using UnityEngine;

public class GUISSSizer : MonoBehaviour
{
    public tk2dTextMesh textMesh;
    public float spacing = 50;

    private tk2dSlicedSprite sprite;

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<tk2dSlicedSprite>();
        // Only the width changes: for text 120 wide and a spacing of 50, the width becomes 170.
        sprite.dimensions = new Vector2(textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x + spacing, sprite.dimensions.y);

        transform.parent.GetComponent<BoxCollider>().size = new Vector3(sprite.dimensions.x, sprite.dimensions.y, transform.parent.GetComponent<BoxCollider>().size.z);
    }
}
