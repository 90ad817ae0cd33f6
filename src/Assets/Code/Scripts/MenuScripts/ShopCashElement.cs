/*
 * Drives one in-app purchase tile in the cash shop. Awake takes the displayed amount from the
 * reward of the SKU named by the sibling SAAndroidMenuBillingGetSkuDetails. Start turns on the
 * stock, discount, new and crown decorations from the inspector flags, and the buy button starts a
 * billing purchase. When endingTime is set, a label shows a countdown that refreshes every second
 * until that UTC Unix time.
 */
using System.Collections;
using UnityEngine;

public class ShopCashElement : MonoBehaviour
{
	/// <summary>
	/// Layout chosen in ShopCashDiscount.SetDiscount: first places old and new prices side by side,
	/// second stacks them, third only shows the percentage.
	/// </summary>
	public enum DiscountTypes
	{
		first,
		second,
		third
	}

	public Money.MoneyTypes moneyType;

	public float priceValue;

	public float discountPercent;

	public float priceWithoutDiscount;

	public DiscountTypes discountType;

	public bool isNew;

	public bool isBest;

	public int endingTime;

	public ShopCashPrice price;

	public ShopCashStock stock;

	public ShopCashDiscount discount;

	public GameObject newIcon;

	public tk2dTextMesh label;

	public tk2dTextMesh delivery;

	public tk2dUIItem buybutton;

	public GameObject spinerDialogPrefab;

	private bool isTicking;

	private SpinerDialog spinerDialog;

	private WebFormRequest wwwRequest;

	private void Awake()
	{
		// Overwrites any inspector priceValue with the SKU's reward before it is shown.
		priceValue = AndroidSkus.GetSkuViaName(GetComponent<SAAndroidMenuBillingGetSkuDetails>().GetSku()).reward;
		price.SetPrice(priceValue);
	}

	private void Start()
	{
		if (discountPercent != 0f && isNew)
		{
			Debug.LogWarning("Only new or discount allowed!!!");
		}
		if (isNew || isBest)
		{
			stock.gameObject.SetActive(true);
			stock.SetText(Localization.GetTranslationForWord(Localization.GetWord("STOCK_TEXT")));
		}
		if (discountPercent != 0f)
		{
			// Activated first so the discount object's OnEnable runs before SetDiscount lays it
			// out.
			discount.gameObject.SetActive(true);
			discount.SetDiscount(discountPercent, discountType, priceWithoutDiscount);
		}
		if (isNew)
		{
			stock.crown.renderer.enabled = false;
			newIcon.SetActive(true);
		}
		// With both isNew and isBest set, the crown ends up visible because this check runs after
		// the isNew branch hides it.
		if (isBest)
		{
			stock.crown.renderer.enabled = true;
		}
		if (endingTime != 0)
		{
			MoveLabel();
		}
		buybutton.OnClick += OnBuyButtonClick;
		SAAndroidBilling.Instance.OnInventorySuccess += OnUpdateInventory;
	}

	private void OnBuyButtonClick()
	{
		// A purchase only starts on a mobile platform once billing has initialised; otherwise the
		// click does nothing.
		if ((NativePlugin.IsIOS() || NativePlugin.IsAndroid()) && SAAndroidBilling.Instance.isInited)
		{
			SAAndroidBilling.Instance.Purchase(GetComponent<SAAndroidMenuBillingGetSkuDetails>().sku);
		}
	}

	private void OnUpdateInventory()
	{
	}

	private void OnEnable()
	{
		// isTicking stops re-enabling from starting a second countdown chain; OnEnable runs before
		// Start, so the countdown begins on first activation.
		if (!isTicking && endingTime != 0)
		{
			// Started by name so that StopCoroutine("TickDelivery") in OnDisable can stop it.
			StartCoroutine("TickDelivery");
		}
	}

	private void OnDisable()
	{
		if (isTicking && endingTime != 0)
		{
			StopCoroutine("TickDelivery");
			isTicking = false;
		}
	}

	private IEnumerator TickDelivery()
	{
		isTicking = true;
		delivery.text = "^C999999ffОКОНЧАНИЕ ЧЕРЕЗ " + Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(), endingTime, Words.ColorTypes.shop);
		delivery.Commit();
		yield return new WaitForSeconds(1f);
		// Each run restarts itself by name while the current UTC time is before endingTime, so the
		// text refreshes about once a second; isTicking stays true after time runs out.
		if (Util.GetUTCUnixTimeSecsLikeInt() < endingTime)
		{
			StartCoroutine("TickDelivery");
		}
		else
		{
			Debug.Log("Time is up!");
		}
	}

	private void MoveLabel()
	{
		delivery.renderer.enabled = true;
		// Spreads label and delivery apart by half their summed half-heights each: heights 30 and
		// 20 give centerDistance 25, so the label moves up 12.5 and delivery down 12.5.
		float centerDistance = label.GetEstimatedMeshBoundsForString(label.text).size.y / 2f + delivery.GetEstimatedMeshBoundsForString(delivery.text).size.y / 2f;
		label.transform.localPosition = new Vector3(label.transform.localPosition.x, label.transform.localPosition.y + centerDistance / 2f, label.transform.localPosition.z);
		delivery.transform.localPosition = new Vector3(delivery.transform.localPosition.x, delivery.transform.localPosition.y - centerDistance / 2f, delivery.transform.localPosition.z);
	}

	private SpinerDialog CreateSpinerDialog(string header, string message)
	{
		GameObject dialogObject = Object.Instantiate(spinerDialogPrefab) as GameObject;
		// Requires an object tagged DialogCamera; the dialog sits at the local origin of its
		// centerPosition.
		dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		dialogObject.transform.localPosition = Vector3.zero;
		SpinerDialog dialog = dialogObject.GetComponent<SpinerDialog>();
		dialog.SetHeader(header);
		dialog.SetMessage(message);
		return dialog;
	}
}
