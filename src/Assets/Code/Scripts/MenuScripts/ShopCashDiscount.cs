/*
 * Turns a shop offer's price block into a discounted display. ShopCashElement activates this
 * object and then calls SetDiscount, which writes the "+N%" label. For the first and second
 * layouts, SetDiscount also clones the price text and icon of the linked ShopCashPrice: the
 * original then shows the old price under a red strike line and the clone shows the current price.
 * The first layout puts old and new prices side by side, the second stacks them vertically, and
 * the third only shows the percentage. Each activation also starts CorrectRedLine, which 0.25 s
 * later resets the red line's horizontal position and width from the icon and text sizes.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class ShopCashDiscount : MonoBehaviour
{
	public tk2dTextMesh value;

	public float discount;

	public ShopCashPrice price;

	public float offset = 10f;

	public float spacing;

	/// <summary>
	/// Invariant-culture copy with a space as group separator and no decimals, rebuilt on each
	/// SetDiscount call; it formats both prices, e.g. 12500 as "12 500".
	/// </summary>
	private NumberFormatInfo numberFormatInfo;

	public void SetDiscount(float val, ShopCashElement.DiscountTypes type, float priceWithoutDiscount)
	{
		discount = val;
		// The raw float is concatenated, so 15 shows as "+15%"; the text mesh only updates after
		// Commit.
		value.text = "+" + discount + "%";
		value.Commit();
		if (type == ShopCashElement.DiscountTypes.first || type == ShopCashElement.DiscountTypes.second)
		{
			// Read before anything changes: this is the value ShopCashPrice.SetPrice stored, and
			// the clone shows it while the original text is switched to priceWithoutDiscount.
			float currentPrice = this.price.price;
			price.redLine.renderer.enabled = true;
			// The copies keep the source's world position and rotation and go under the same
			// parents, so the later localPosition shifts move them relative to the original
			// layout.
			GameObject newPriceTextObject = Object.Instantiate(price.text.gameObject, price.text.transform.position, price.text.transform.rotation) as GameObject;
			newPriceTextObject.transform.parent = price.text.transform.parent;
			GameObject newPriceIcon = Object.Instantiate(price.icon.gameObject, price.icon.transform.position, price.icon.transform.rotation) as GameObject;
			newPriceIcon.transform.parent = price.icon.transform.parent;
			tk2dTextMesh newPriceText = newPriceTextObject.GetComponent<tk2dTextMesh>();
			numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			numberFormatInfo.NumberGroupSeparator = " ";
			numberFormatInfo.NumberDecimalDigits = 0;
			this.price.text.text = priceWithoutDiscount.ToString("n", numberFormatInfo);
			this.price.text.Commit();
			newPriceText.text = currentPrice.ToString("n", numberFormatInfo);
			newPriceText.Commit();
			// Points the cloned icon's position correction at the cloned text instead of the
			// original text it was copied from.
			newPriceIcon.GetComponent<GUITextPosCorrection>().moneyText = newPriceText;
			if (type == ShopCashElement.DiscountTypes.first)
			{
				// Side-by-side layout: the red line starts half an icon width plus spacing left of
				// the icon. Its width spans the icon, both spacings, the icon's correction gap and
				// the old price text, e.g. icon 40, spacing 5, correction offset 30 and text 100
				// give 40 + 10 + |30 − 20| + 100 = 160.
				price.redLine.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x + (this.price.icon.GetBounds().size.x / 2f * -1f - spacing), price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
				price.redLine.dimensions = new Vector2(this.price.icon.GetBounds().size.x + spacing * 2f + Mathf.Abs(this.price.icon.GetComponent<GUITextPosCorrection>().offset - this.price.icon.GetBounds().size.x / 2f) + this.price.text.GetEstimatedMeshBoundsForString(this.price.text.text).size.x, price.redLine.dimensions.y);
				float x = price.redLine.dimensions.x;
				// The old line and text move left and the new text moves right by half the struck
				// width plus half offset, e.g. 80 + 5 = 85 with offset 10, so the two prices sit
				// apart around the original spot.
				price.redLine.transform.localPosition = new Vector3(price.redLine.transform.localPosition.x - x / 2f - offset / 2f, price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
				this.price.text.transform.localPosition = new Vector3(this.price.text.transform.localPosition.x - x / 2f - offset / 2f, this.price.text.transform.localPosition.y, this.price.text.transform.localPosition.z + 2f);
				this.price.icon.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x, this.price.icon.transform.localPosition.y, this.price.icon.transform.localPosition.z + 2f);
				newPriceTextObject.transform.localPosition = new Vector3(newPriceTextObject.transform.localPosition.x + x / 2f + offset / 2f, newPriceTextObject.transform.localPosition.y, newPriceTextObject.transform.localPosition.z);
			}
			if (type == ShopCashElement.DiscountTypes.second)
			{
				// Index 0 moves the new price and its icon down; index 1 moves the old price, its
				// icon and the red line up.
				float[] yOffsets = new float[2]
				{
					-20f,
					50f
				};
				price.redLine.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x + this.price.icon.GetBounds().size.x / 2f * -0.85f, price.redLine.transform.localPosition.y + yOffsets[1], price.redLine.transform.localPosition.z);
				price.redLine.dimensions = new Vector2(this.price.icon.GetBounds().size.x + spacing * 2f + Mathf.Abs(this.price.icon.GetComponent<GUITextPosCorrection>().offset - this.price.icon.GetBounds().size.x / 2f) + this.price.text.GetEstimatedMeshBoundsForString(this.price.text.text).size.x, price.redLine.dimensions.y);
				this.price.text.transform.localPosition = new Vector3(this.price.text.transform.localPosition.x - 5f, this.price.text.transform.localPosition.y + yOffsets[1], this.price.text.transform.localPosition.z + 2f);
				this.price.icon.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x, this.price.icon.transform.localPosition.y + yOffsets[1], this.price.icon.transform.localPosition.z + 2f);
				newPriceTextObject.transform.localPosition = new Vector3(newPriceTextObject.transform.localPosition.x, newPriceTextObject.transform.localPosition.y + yOffsets[0], newPriceTextObject.transform.localPosition.z);
				newPriceIcon.transform.localPosition = new Vector3(newPriceIcon.transform.localPosition.x, newPriceIcon.transform.localPosition.y + yOffsets[0], newPriceIcon.transform.localPosition.z);
				// Cuts the original icon's correction offset by a quarter, e.g. 40 becomes 30.
				this.price.icon.GetComponent<GUITextPosCorrection>().offset -= this.price.icon.GetComponent<GUITextPosCorrection>().offset * 0.25f;
			}
		}
	}

	/// <summary>
	/// ShopCashElement.Start activates this object before calling SetDiscount, so the correction
	/// lands 0.25 s after that layout.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(CorrectRedLine());
	}

	private IEnumerator CorrectRedLine()
	{
		yield return new WaitForSeconds(0.25f);
		// Puts the line at the icon's left edge and sizes it without the spacing terms, replacing
		// the x position and width SetDiscount chose; y and z are kept.
		price.redLine.transform.localPosition = new Vector3(price.icon.transform.localPosition.x - price.icon.GetBounds().size.x / 2f, price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
		price.redLine.dimensions = new Vector2(price.icon.GetBounds().size.x + Mathf.Abs(price.icon.GetComponent<GUITextPosCorrection>().offset - price.icon.GetBounds().size.x / 2f) + price.text.GetEstimatedMeshBoundsForString(price.text.text).size.x, price.redLine.dimensions.y);
	}
}
