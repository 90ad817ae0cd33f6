/*
 * Each frame makes this object follow the anchor on X, Y or both, then adds the offset.
 */
using UnityEngine;

public class GUIAnchorAlign : MonoBehaviour
{
	protected enum AlignType
	{
		XAlign,
		YAlign,
		XYAlign
	}

	[SerializeField]
	protected Transform anchor;

	[SerializeField]
	protected AlignType align;

	[SerializeField]
	protected Vector3 offset = new Vector3(0.0f, 0.0f, 0.0f);

	protected virtual void Update()
	{
		if (align == AlignType.XYAlign)
		{
			this.transform.position =
				new Vector3(anchor.position.x, anchor.position.y, this.transform.position.z - offset.z);
			this.transform.position += offset;
		}
		else
		{
			// On an axis that does not follow the anchor, the offset is subtracted and then
			// re-added, so that axis stays put. Z always stays put. For example, with XAlign, an
			// anchor x of 2 and an offset x of 0.5, x ends at 2.5.
			transform.position =
				new Vector3(
					align == AlignType.XAlign ? anchor.position.x : this.transform.position.x - offset.x, 
					align == AlignType.YAlign ? anchor.position.y : this.transform.position.y - offset.y,
					this.transform.position.z - offset.z);
			transform.position += offset;
		}
	}

}
