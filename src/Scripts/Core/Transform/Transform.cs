/*
 * Extension method that snapshots a Transform's position, rotation, local scale and parent into a
 * new TransformData.
 */
using UnityEngine;

public static class TransformUtils 
{
    public static TransformData Clone(this Transform transform)
    {
		return new TransformData() 
		{ 
			position = transform.position, 
			localPosition = transform.localPosition, 
			rotation = transform.rotation, 
			localRotation = transform.localRotation, 
			localScale = transform.localScale,
			parent = transform.parent
		};
    }
}
