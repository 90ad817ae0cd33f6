/*
 * Tracks delivery of bought weapon and helmet part stages and shows a dialog when one arrives.
 * Each part stage has a PlayerPrefs key whose value moves from DELIVERY_SCHEDULED to
 * DELIVERY_SHOWED. ScheduleDelivery starts a Timer per key that shows the message when the
 * delivery time runs out, and CheckDelivery handles parts the items report as delivered,
 * cancelling their timers. Server buy events reschedule, server delivery events mark parts
 * delivered without a dialog, and Check does both with dialogs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeliveryNotificator : MonoBehaviour
{
	/// <summary>
	/// Pending delivery timers by part-stage key; each key holds at most one timer, and the older
	/// one is killed when it is replaced.
	/// </summary>
	private Dictionary<string, Timer> m_Timers;

	public const int DELIVERY_SCHEDULED = 2;
	public const int DELIVERY_SHOWED = 1;

	private static DeliveryNotificator m_Instance;
	public static DeliveryNotificator Instance
	{
		get
		{
			// Looks for a component in the scene first and creates a new "DeliveryNotificator"
			// object only if none exists.
			if (m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType<DeliveryNotificator>();
				if (m_Instance == null)
				{
					GameObject go = new GameObject("DeliveryNotificator");
					m_Instance = go.AddComponent<DeliveryNotificator>();
				}
			}
			return m_Instance;
		}
	}

	private event Action<SniperArena.Items> m_ItemDelivered;
	public event Action<SniperArena.Items> OnItemDelivered 
	{
		add 
		{
			// Removing before adding means subscribing the same handler twice leaves one
			// subscription, so it runs once per delivery.
			m_ItemDelivered -= value;
			m_ItemDelivered += value;
		}
		remove
		{
			m_ItemDelivered -= value;
		}
	}
	
	public Action OnAchievementGetReward;

	private void FixedUpdate()
	{
		// Pressing G invokes OnAchievementGetReward when a handler is set.
		if(Input.GetKeyDown(KeyCode.G))
		{
			if(OnAchievementGetReward != null)
			{
				OnAchievementGetReward();
			}
		}
	}

	void Start () 
	{
		// The timer table is created here, so CheckDelivery and ScheduleDelivery rely on Start
		// having run.
		m_Timers = new Dictionary<string, Timer>();

		SocketServerLink.GetServer().OnPostWeaponPartDelivered += OnPartDelivered;
		SocketServerLink.GetServer().OnPostWeaponPartBuyed += OnPostPartBuyed;
		SocketServerLink.GetServer().OnPostHelmetPartDelivered += OnPartDelivered;
		SocketServerLink.GetServer().OnPostHelmetPartBuyed += OnPostPartBuyed;
	}

	public void Check()
	{
		// Runs before ScheduleDelivery, which writes DELIVERY_SCHEDULED again for every part stage
		// it reports.
		CheckDelivery(true);
		ScheduleDelivery();
	}
	
	private void OnPostPartBuyed(int weapontypeint, int weaponpartint, int stage)
	{
		ScheduleDelivery();
	}
	
	private void OnPartDelivered(int weapontypeint, int weaponpartint, int stage)
	{
		CheckDelivery(false);
	}
	
	private void ScheduleDelivery()
	{
		foreach (Weapon w in Weapons.weapons)
		{
			w.ScheduleDelivery((WeaponPart part, WeaponPartStage stage) =>
			{
				Timer timer = Timer.Create(stage.purchasingOptions.DeliveryTimeLeft, 
				                                () => 
				                                {
						ShowDeliveryMessage(w.GetKey(part.part, stage.stage),w.DeliveryMessage(part.part, stage.stage), true, SniperArena.Items.weapon);
				});

				string key = w.GetKey(part.part, stage.stage);
				// Marks the key so that the timer's ShowDeliveryMessage call, or a later
				// CheckDelivery, acts on it once.
				PlayerPrefs.SetInt(key, DELIVERY_SCHEDULED);
				if(!m_Timers.ContainsKey(key))
				{
					m_Timers.Add(key, timer);
				}
				else
				{
					m_Timers[key].Kill();
					m_Timers[key] = timer;
				}
				timer.Start();
			});
		}

		foreach (Helmet h in Helmets.helmets)
		{
			h.ScheduleDelivery((HelmetPart part, HelmetPartStage stage) =>
			{
				Timer timer = Timer.Create(stage.purchasingOptions.DeliveryTimeLeft, 
				                                () => 
				                                {
						ShowDeliveryMessage(h.GetKey(part.part, stage.stage),h.DeliveryMessage(part.part, stage.stage), true, SniperArena.Items.helmet);
				});

				string key = h.GetKey(part.part, stage.stage);
				PlayerPrefs.SetInt(key, DELIVERY_SCHEDULED);
				if(!m_Timers.ContainsKey(key))
				{
					m_Timers.Add(key, timer);
				}
				else
				{
					m_Timers[key].Kill();
					m_Timers[key] = timer;
				}
				timer.Start();
			});
		}
	}

	private void CheckDelivery(bool showMessage)
	{
		foreach (Weapon w in Weapons.weapons)
		{
			w.CheckDelivery((WeaponPart part, WeaponPartStage stage) =>
			{
				string key = w.GetKey(part.part, stage.stage);
				// Cancels the pending timer so that the same delivery is not handled a second time
				// when the timer would have fired.
				if(m_Timers.ContainsKey(key))
				{
					m_Timers[key].Kill();
					m_Timers.Remove(key);
				}
				ShowDeliveryMessage(key, w.DeliveryMessage(part.part, stage.stage), showMessage, SniperArena.Items.weapon);
			});
		}

		foreach (Helmet h in Helmets.helmets)
		{
			h.CheckDelivery((HelmetPart part, HelmetPartStage stage) =>
			{
				string key = h.GetKey(part.part, stage.stage);
				if(m_Timers.ContainsKey(key))
				{
					m_Timers[key].Kill();
					m_Timers.Remove(key);
				}
				ShowDeliveryMessage(key ,h.DeliveryMessage(part.part, stage.stage), showMessage, SniperArena.Items.helmet);
			});
		}
	}
	
	private void ShowDeliveryMessage(string key, string message, bool showMessage, SniperArena.Items item)
	{
		// Only a scheduled key is handled; switching it to DELIVERY_SHOWED makes later calls for
		// the same key do nothing, even when showMessage is false and no dialog appears.
		if(PlayerPrefs.GetInt(key) == DELIVERY_SCHEDULED)
		{
			PlayerPrefs.SetInt(key, DELIVERY_SHOWED);
			if (showMessage)
			{
				MessageGirl02Dialog  m = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
				m.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("UPGRADE_DELIVERED_HEADER")));
				m.SetMessage(message);
				m.Show();
				// OnItemDelivered fires only together with the dialog, not for silent deliveries
				// reported by the server.
				if(m_ItemDelivered != null)
				{
					m_ItemDelivered(item);
				}
			}
		}		
	}

	public static bool IsInstantiated()
	{
		return m_Instance != null;
	}

	private void OnDestroy()
	{
		SocketServer server = SocketServerLink.GetServer();
		if( server != null )
		{
			server.OnPostWeaponPartDelivered -= OnPartDelivered;
			server.OnPostWeaponPartBuyed -= OnPostPartBuyed;
			server.OnPostHelmetPartDelivered -= OnPartDelivered;
			server.OnPostHelmetPartBuyed -= OnPostPartBuyed;
		}

		if (m_Timers != null)
		{
			// Timers live on their own game objects, so those objects are destroyed along with
			// this notificator.
			foreach (Timer timer in m_Timers.Values)
			{
				if (timer != null && timer.gameObject != null)
				{
					Destroy( timer.gameObject );
				}
			}
		}
	}
}
