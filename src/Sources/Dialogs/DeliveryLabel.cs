/*
 * Base class for delivery markers. It fades a sprite fully in or out and routes a check to the
 * weapon or helmet logic of a subclass. On each enable, Init hides the marker, subscribes to
 * delivery and item-change events and checks the current item; OnDisable unsubscribes. Subclasses
 * read ICON_ keys in PlayerPrefs, where ICON_SHOWED marks a delivery as seen.
 */
using UnityEngine;

public abstract class DeliveryLabel : MonoBehaviour
{
	protected const string ICON_KEY = "ICON_";
	protected const int ICON_SHOWED = 1;
	
	[SerializeField]
	protected tk2dSprite m_Sprite;
	
	/// <summary>
	/// Set to white in Awake; ShowLabel changes only its alpha.
	/// </summary>
	protected Color m_Color;

	protected abstract void CheckWeapon ();

	protected abstract void CheckHelmet ();

	void Awake()
	{
		m_Color = Color.white;
	}

	void OnEnable()
	{
		Init ();
	}
	
	protected virtual void Init()
	{
		ShowLabel(false);
		DeliveryNotificator.Instance.OnItemDelivered += CheckDelivery;
		SniperArena.OnItemChange += CheckDelivery;
		
		CheckDelivery(SniperArena.currentItem);
	}
	
	protected virtual void UnSubscribe()
	{
		// Checks IsInstantiated before touching Instance during disable.
		if (DeliveryNotificator.IsInstantiated())
		{
			DeliveryNotificator.Instance.OnItemDelivered -= CheckDelivery;
		}
		SniperArena.OnItemChange -= CheckDelivery;
	}

	void OnDisable()
	{
		UnSubscribe ();
	}
	
	protected void ShowLabel(bool enable)
	{
		if (enable)
			m_Color.a = 1.0f;
		else
			m_Color.a = 0.0f;
		
		m_Sprite.color = m_Color;
	}
	
	/// <summary>
	/// Hides first, so a subclass check can only turn the label back on; items other than weapon or
	/// helmet leave it hidden.
	/// </summary>
	protected void CheckDelivery(SniperArena.Items item)
	{
		ShowLabel(false);
        switch (item)
        {
            case SniperArena.Items.weapon:
                CheckWeapon();
                break;

            case SniperArena.Items.helmet:
                CheckHelmet();
                break;
        }
	}
}
