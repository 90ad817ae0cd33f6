/*
 * A plain holder for a transform's world and local pose and its parent.
 */
using UnityEngine;

public class TransformData
{
	public Vector3 position;
	public Vector3 localPosition;
	public Quaternion rotation;
	public Quaternion localRotation;
	public Vector3 localScale;
	public Transform parent;
}
