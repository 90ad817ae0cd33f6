public class PurchasingOptions
{
    public int cost;                        // price
    public Money.MoneyTypes costType;       // currency of the price
    public int deliveryCost;                // crystals to deliver at once, when just bought
    public int deliveryTime;                // delivery duration, secs
    public int purchaseTimeUTC;             // purchase time, unix secs
    public bool active;                     // installed
    public bool owned;                      // bought
    public bool delivered;                  // delivery is over

    public PurchasingOptions()
    {
    }

    public int DeliveryTimeLeft
    {
        get
        {
            int left = purchaseTimeUTC + deliveryTime - Util.GetUTCUnixTimeSecsLikeInt();
            return left > 0 ? left : 0;
        }
    }

    // speed up price falls with the time left
    public int DeliveryCost
    {
        get
        {
            int left = DeliveryTimeLeft;
            if (left <= 0 || deliveryTime <= 0)
            {
                return 0;
            }
            int value = (int)System.Math.Ceiling((double)deliveryCost * left / deliveryTime);
            return value > deliveryCost ? deliveryCost : value;
        }
    }
}
