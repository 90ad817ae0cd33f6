/*
 * When no anchor is set and an align point is chosen, anchors at Start to the registered Left or
 * Right GUIAlignPoint; those register themselves in Awake.
 */
using UnityEngine;

public class GUIAnchorAlignPoint : GUIAnchorAlign
{

	[SerializeField]
	private AlignPoint alignPoint;

	private void Start()
	{
		if ((anchor == null) && (alignPoint != AlignPoint.None))
		{
			anchor = 
				(alignPoint == AlignPoint.Left) ? GUIAlignPoint.Left.transform : GUIAlignPoint.Right.transform;
		}
	}

}
