/*
 * Creates a GameObject with a Timer whose Start hands m_Time and a callback to
 * MonoBehaviourTimer.StartTimer; the callback runs OnTimer, then destroys that object.
 */
using System;
using UnityEngine;

public class Timer : MonoBehaviour
{
	private static uint m_Index = 0;

	private float m_Time;
	private Action OnTimer;

	public static Timer Create(float time, Action onTimer)
	{
		GameObject go = new GameObject("Timer_" + m_Index);
		Timer timer = go.AddComponent<Timer>();
		timer.m_Time = time;
		timer.OnTimer = onTimer;
		m_Index++;
		return timer;
	}

	public void Start()
	{
		MonoBehaviourTimer.StartTimer(this, m_Time, () =>
		{
			OnTimer();
			Kill();
		}, 1);
	}

	public void Stop ()
	{
		// Unity's overloaded null check skips timers already destroyed.
		if (this != null)
		{
			StopAllCoroutines();
		}
	}

	public void Kill()
	{
		Stop ();
		if (this != null)
		{
			Destroy( gameObject );
		}
	}
}
