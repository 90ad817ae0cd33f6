/*
 * Waits waitTime seconds after start, then plays buttonSound through this object's AudioSource, or
 * at the world origin if there is none.
 */
using System.Collections;
using UnityEngine;

public class PlaySoundWaitTime : MonoBehaviour
{
	public AudioClip buttonSound;

	public float waitTime;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(waitTime);
		AudioSource audioSource = GetComponent<AudioSource>();
		if (audioSource != null)
		{
			audioSource.clip = buttonSound;
			audioSource.Play();
		}
		else
		{
			AudioSource.PlayClipAtPoint(buttonSound, Vector3.zero);
		}
	}
}
