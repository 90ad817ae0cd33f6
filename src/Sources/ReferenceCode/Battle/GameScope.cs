/*
 * Callers set nextShootTime or reloadTime, then show the matching indicator. Each indicator is
 * stopped and started again by name, so a repeat call refills the bar from empty. The hit marker
 * stays visible for hitMarkerTime seconds, and each new hit restarts that time.
 */
using System.Collections;
using UnityEngine;

// What the player sees through the scope (and the free-aim cross): enemy info, shot and reload indicators, hit marker.
public class GameScope : MonoBehaviour
{
	public GameObject view;
	public GameObject freeScope;
	public GameLooking gameLooking;

	public GameObject enemyInfo;
	public tk2dUIProgressBar enemyHealthBar;
	public tk2dTextMesh nicknameMesh;
	public tk2dTextMesh squadnameMesh;
	public tk2dSprite flag;
	public tk2dSprite rankIcon;
	public GameObject revenge;

	public tk2dUIProgressBar nextShootIndicator;
	public tk2dUIProgressBar reloadIndicator;
	public GameObject hitMarker;
	public float hitMarkerTime = 0.3f;

	[HideInInspector]
	public float nextShootTime;
	[HideInInspector]
	public float reloadTime;

	public float enemyHealth
	{
		get { return enemyHealthBar.Value; }
		set { enemyHealthBar.Value = value; }
	}

	public void SetEnemyHealthVisiblity(bool visible)
	{
		enemyInfo.SetActive(visible);
	}

	public void ShowNextShootIndicator()
	{
		// The coroutines are started by string so that StopCoroutine with the same name can stop
		// them.
		StopCoroutine("NextShootCoroutine");
		StartCoroutine("NextShootCoroutine");
	}

	public void OffNextShootIndicator()
	{
		StopCoroutine("NextShootCoroutine");
		nextShootIndicator.gameObject.SetActive(false);
	}

	public void ShowReloadIndicator()
	{
		StopCoroutine("ReloadCoroutine");
		StartCoroutine("ReloadCoroutine");
	}

	public void OffReloadIndicator()
	{
		StopCoroutine("ReloadCoroutine");
		reloadIndicator.gameObject.SetActive(false);
	}

	public void ShowHitMarker()
	{
		// CancelInvoke drops every pending Invoke on this component, so a second hit restarts the
		// timer instead of letting the first one hide the marker early.
		CancelInvoke();
		hitMarker.SetActive(true);
		Invoke("ResetHitMarker", hitMarkerTime);
	}

	public void ResetHitMarker()
	{
		CancelInvoke();
		hitMarker.SetActive(false);
	}

	IEnumerator NextShootCoroutine()
	{
		yield return Fill(nextShootIndicator, nextShootTime);
	}

	IEnumerator ReloadCoroutine()
	{
		yield return Fill(reloadIndicator, reloadTime);
	}

	// The bar fills up over the time, then goes.
	IEnumerator Fill(tk2dUIProgressBar bar, float time)
	{
		bar.gameObject.SetActive(true);
		// With a time of 0 or less the loop never runs, and the bar is shown and hidden in the
		// same frame. With a time of 2 at 60 fps, the bar grows by about 0.008 per frame.
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			bar.Value = t / time;
			yield return null;
		}
		bar.gameObject.SetActive(false);
	}
}
