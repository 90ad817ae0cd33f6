/*
 * Shows one SKU's store price on a tk2d text button, reading it from SAAndroidBilling's inventory
 * when enabled and again each time an inventory query succeeds.
 */
using UnityEngine;
using SimpleJSON;

public class SAAndroidMenuBillingGetSkuDetails : MonoBehaviour
{
	public string sku;
	public tk2dTextMesh buttontextmesh;

	/// <summary>
	/// When true, the GameObject's name replaces sku every time it is read.
	/// </summary>
	public bool skuIsName = true;
	public bool isConsume = true;

	public string GetSku()
	{
		if(skuIsName)
			sku = gameObject.name;
		return sku;
	}


    public void Start()
    {
    	// Assumes SAAndroidBilling.Instance already exists at Start; OnDestroy removes the
    	// subscription.
    	SAAndroidBilling.Instance.OnInventorySuccess += OnUpdateSKU;
    }

    public void OnDestroy()
    {
    	if(SAAndroidBilling.Instance != null)
    		SAAndroidBilling.Instance.OnInventorySuccess -= OnUpdateSKU;
    }

    void OnEnable()
    {
		OnUpdateSKU();
    }

    void OnUpdateSKU()
    {
    	if(skuIsName)
			sku = gameObject.name;
		if(SAAndroidBilling.Instance != null && SAAndroidBilling.Instance.MyInventory != null)
        {
        	OnePF.SkuDetails detail = SAAndroidBilling.Instance.MyInventory.GetSkuDetails(sku);
			// Missing details leave the current text unchanged.
			if(detail != null)
			{
				buttontextmesh.text = detail.Price;
				buttontextmesh.Commit();
			}
            else if(SniperArena.APP_DEBUGMODE)
                Debug.LogWarning("Sku: " + sku + " details not found");
        }
    }
}
