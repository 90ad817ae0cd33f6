using UnityEngine;

public class CartBillingGameObjectControl : MonoBehaviour
{
	public CartBillingGameObjectControl ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Listen to the tk2dUIItem click event
		GetComponent<tk2dUIItem>().OnClick += HandleOnClick;
	}

	void HandleOnClick ()
	{
			SAAndroidBilling.Instance.RequestInventory();
	}
}
