/*
 * Shows text in a sliced-sprite frame that resizes to fit it, keeps two end pieces at the frame's
 * edges, and toggles a crown sprite's renderer.
 */
using UnityEngine;

public class ShopCashStock : MonoBehaviour
{
	public string text;

	public float padding;

	public tk2dSprite crown;

	public tk2dSlicedSprite fill;

	public Transform left;

	public Transform right;

	public tk2dTextMesh label;

	public void OffSelf()
	{
		base.gameObject.SetActive(false);
	}

	public void OnSelf()
	{
		base.gameObject.SetActive(true);
	}

	public void SetText(string txt)
	{
		text = txt;
		label.text = text;
		label.Commit();
		CalculateMesh();
	}

	private void CalculateMesh()
	{
		// Width is the measured text width plus padding, and the end pieces go to ±(width − 3)/2,
		// so a width of 43 puts them at −20 and 20.
		float x = label.GetEstimatedMeshBoundsForString(label.text).size.x + padding;
		if (fill.dimensions.x != x)
		{
			fill.dimensions = new Vector2(x, fill.dimensions.y);
			left.localPosition = new Vector3((x - 3f) / 2f * -1f, left.localPosition.y, left.localPosition.z);
			right.localPosition = new Vector3((x - 3f) / 2f, right.localPosition.y, right.localPosition.z);
		}
	}

	public void OffCrown()
	{
		crown.renderer.enabled = false;
	}

	public void OnCrown()
	{
		crown.renderer.enabled = true;
	}
}
