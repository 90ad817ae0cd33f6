// Stand-in for the Google Analytics Unity plugin v3: GoogleAnalyticsV3, EventHitBuilder, ItemHitBuilder. Sends nothing.
using UnityEngine;

/// <summary>
/// Every method has an empty body and sends no hit, unlike the plugin, which reports to Google
/// Analytics.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void StartSession()
	{
	}

	public void StopSession()
	{
	}

	public void LogScreen(string title)
	{
	}

	public void LogEvent(EventHitBuilder builder)
	{
	}

	public void LogItem(ItemHitBuilder builder)
	{
	}

	public void Dispose()
	{
	}
}

public class EventHitBuilder
{
	public EventHitBuilder SetEventCategory(string category) => this;
	public EventHitBuilder SetEventAction(string action) => this;
	public EventHitBuilder SetEventLabel(string label) => this;
	public EventHitBuilder SetEventValue(long value) => this;
}

public class ItemHitBuilder
{
	public ItemHitBuilder SetTransactionID(string id) => this;
	public ItemHitBuilder SetName(string name) => this;
	public ItemHitBuilder SetSKU(string sku) => this;
	public ItemHitBuilder SetPrice(double price) => this;
	public ItemHitBuilder SetCategory(string category) => this;
	public ItemHitBuilder SetQuantity(long quantity) => this;
	public ItemHitBuilder SetCurrencyCode(string code) => this;
}
