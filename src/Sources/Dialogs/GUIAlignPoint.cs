/*
 * Registers itself in Awake as the static Left or Right align point, based on its serialized
 * value. Any value other than Left goes to Right, and a later instance replaces an earlier one.
 */
using UnityEngine;

public class GUIAlignPoint : MonoBehaviour
{

	[SerializeField]
	AlignPoint align;

	public static GUIAlignPoint Left;

	public static GUIAlignPoint Right;

	void Awake()
	{
		if (align == AlignPoint.Left)
		{
			Left = this;
		}
		else
		{
			Right = this;
		}
	}

	public Vector3 position
	{
		get
		{
			return this.transform.position;
		}
	}

}
