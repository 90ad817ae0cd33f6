/*
 * Each time this object is enabled, schedules DeliveryNotificator.Check through MonoBehaviourTimer
 * after DELIVERY_CHECK_DELAY.
 */
using UnityEngine;

public class MainMenuElements : MonoBehaviour
{
	private const float DELIVERY_CHECK_DELAY = 1f;

	private void OnEnable()
	{
		MonoBehaviourTimer.StartTimer(this, DELIVERY_CHECK_DELAY, () =>
		{
			DeliveryNotificator.Instance.Check();
		}, 1);
	}
}
