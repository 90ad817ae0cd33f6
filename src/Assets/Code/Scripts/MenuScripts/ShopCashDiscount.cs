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

	private NumberFormatInfo numberFormatInfo;

	public void SetDiscount(float val, ShopCashElement.DiscountTypes type, float priceWithoutDiscount)
	{
		discount = val;
		value.text = "+" + discount + "%";
		value.Commit();
		if (type == ShopCashElement.DiscountTypes.first || type == ShopCashElement.DiscountTypes.second)
		{
			float currentPrice = this.price.price;
			price.redLine.renderer.enabled = true;
			GameObject gameObject = Object.Instantiate(price.text.gameObject, price.text.transform.position, price.text.transform.rotation) as GameObject;
			gameObject.transform.parent = price.text.transform.parent;
			GameObject gameObject2 = Object.Instantiate(price.icon.gameObject, price.icon.transform.position, price.icon.transform.rotation) as GameObject;
			gameObject2.transform.parent = price.icon.transform.parent;
			tk2dTextMesh component = gameObject.GetComponent<tk2dTextMesh>();
			numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			numberFormatInfo.NumberGroupSeparator = " ";
			numberFormatInfo.NumberDecimalDigits = 0;
			this.price.text.text = priceWithoutDiscount.ToString("n", numberFormatInfo);
			this.price.text.Commit();
			component.text = currentPrice.ToString("n", numberFormatInfo);
			component.Commit();
			gameObject2.GetComponent<GUITextPosCorrection>().moneyText = component;
			if (type == ShopCashElement.DiscountTypes.first)
			{
				price.redLine.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x + (this.price.icon.GetBounds().size.x / 2f * -1f - spacing), price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
				price.redLine.dimensions = new Vector2(this.price.icon.GetBounds().size.x + spacing * 2f + Mathf.Abs(this.price.icon.GetComponent<GUITextPosCorrection>().offset - this.price.icon.GetBounds().size.x / 2f) + this.price.text.GetEstimatedMeshBoundsForString(this.price.text.text).size.x, price.redLine.dimensions.y);
				float x = price.redLine.dimensions.x;
				price.redLine.transform.localPosition = new Vector3(price.redLine.transform.localPosition.x - x / 2f - offset / 2f, price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
				this.price.text.transform.localPosition = new Vector3(this.price.text.transform.localPosition.x - x / 2f - offset / 2f, this.price.text.transform.localPosition.y, this.price.text.transform.localPosition.z + 2f);
				this.price.icon.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x, this.price.icon.transform.localPosition.y, this.price.icon.transform.localPosition.z + 2f);
				gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + x / 2f + offset / 2f, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			}
			if (type == ShopCashElement.DiscountTypes.second)
			{
				float[] array = new float[2]
				{
					-20f,
					50f
				};
				price.redLine.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x + this.price.icon.GetBounds().size.x / 2f * -0.85f, price.redLine.transform.localPosition.y + array[1], price.redLine.transform.localPosition.z);
				price.redLine.dimensions = new Vector2(this.price.icon.GetBounds().size.x + spacing * 2f + Mathf.Abs(this.price.icon.GetComponent<GUITextPosCorrection>().offset - this.price.icon.GetBounds().size.x / 2f) + this.price.text.GetEstimatedMeshBoundsForString(this.price.text.text).size.x, price.redLine.dimensions.y);
				this.price.text.transform.localPosition = new Vector3(this.price.text.transform.localPosition.x - 5f, this.price.text.transform.localPosition.y + array[1], this.price.text.transform.localPosition.z + 2f);
				this.price.icon.transform.localPosition = new Vector3(this.price.icon.transform.localPosition.x, this.price.icon.transform.localPosition.y + array[1], this.price.icon.transform.localPosition.z + 2f);
				gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + array[0], gameObject.transform.localPosition.z);
				gameObject2.transform.localPosition = new Vector3(gameObject2.transform.localPosition.x, gameObject2.transform.localPosition.y + array[0], gameObject2.transform.localPosition.z);
				this.price.icon.GetComponent<GUITextPosCorrection>().offset -= this.price.icon.GetComponent<GUITextPosCorrection>().offset * 0.25f;
			}
		}
	}

	private void OnEnable()
	{
		StartCoroutine(CorrectRedLine());
	}

	private IEnumerator CorrectRedLine()
	{
		yield return new WaitForSeconds(0.25f);
		price.redLine.transform.localPosition = new Vector3(price.icon.transform.localPosition.x - price.icon.GetBounds().size.x / 2f, price.redLine.transform.localPosition.y, price.redLine.transform.localPosition.z);
		price.redLine.dimensions = new Vector2(price.icon.GetBounds().size.x + Mathf.Abs(price.icon.GetComponent<GUITextPosCorrection>().offset - price.icon.GetBounds().size.x / 2f) + price.text.GetEstimatedMeshBoundsForString(price.text.text).size.x, price.redLine.dimensions.y);
	}
}
