/*
 * Shows a shop price as a whole number with space-separated thousands in an invariant-culture
 * format, so 1500 displays as "1 500"; price keeps the raw value for ShopCashDiscount.
 */
using System.Globalization;
using UnityEngine;

public class ShopCashPrice : MonoBehaviour
{
	public float price;

	public tk2dSprite icon;

	public tk2dTextMesh text;

	public tk2dSlicedSprite redLine;

	private NumberFormatInfo numberFormatInfo;

	public void SetPrice(float val)
	{
		price = val;
		numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		numberFormatInfo.NumberGroupSeparator = " ";
		numberFormatInfo.NumberDecimalDigits = 0;
		text.text = price.ToString("n", numberFormatInfo);
		text.Commit();
	}
}
