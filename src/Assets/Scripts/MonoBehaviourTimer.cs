/*
 * Calls onTimer count times, each after waiting time seconds, on a coroutine of owner. A count of
 * 0 calls nothing, and stopping owner's coroutines ends the run.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourTimer
{
	public static void StartTimer(MonoBehaviour owner, float time, Action onTimer, uint count)
	{
		owner.StartCoroutine(Run(time, onTimer, count));
	}

	private static IEnumerator Run(float time, Action onTimer, uint count)
	{
		for (uint i = 0; i < count; i++)
		{
			yield return new WaitForSeconds(time);
			onTimer();
		}
	}
}
