/*
 * Shows queued words one at a time on the faces of a cube that rolls about its X axis. Update
 * starts each switch by writing the first queued word on the top mesh. It then rolls the cube 90
 * degrees and shifts the face references so front names the visible face. The WaitForNextWord
 * coroutine pauses, fades the front word out if the queue is empty, and returns the state to idle
 * so the next word can start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Show words over 3d cube one by one and disappear.
/// </summary>
public class SerialMessages : MonoBehaviour 
{
	public enum States
	{
		idle,
		switching,
		waitfornext
	}
	[System.Serializable]
	public class TextPositions
	{
		public tk2dTextMesh front;
		public tk2dTextMesh top;
		public tk2dTextMesh back;
		public tk2dTextMesh bottom;
	}

	public TextPositions wordsmeshes;

	public float speed = 360f;
	public Transform cube;

	public float waitfornext = 1f;

	List<string> words = new List<string>();
	List<Color> colors = new List<Color>();

	bool nextword;

	public States state;

	public float hidetime = 0.25f;


	/// <summary>
	/// Counts the switches started so far, and each switch ends at switches*90 degrees; for
	/// example, the third switch stops at -270 on X.
	/// </summary>
	int switches = 0;

	Vector3 rotation;

	public void AddWord(string text,Color color)
	{
		words.Add(text);
		colors.Add(color);
	}

	Color visiblecolor;

	/// <summary>
	/// Returns the color the words are shown with.
	/// </summary>
	/// <returns>
	/// The RP color.
	/// </returns>
	public Color GetRPColor()
	{
		return visiblecolor;
	}

	void OnEnable()
	{
		// Deactivating the object stops its coroutines, so a pause that was cut short is restarted
		// here.
		if(state == States.waitfornext)
			StartCoroutine("WaitForNextWord");
	}

	void Start()
	{
		wordsmeshes.front.gameObject.SetActive(false);
		wordsmeshes.back.gameObject.SetActive(false);
		wordsmeshes.top.gameObject.SetActive(false);
		wordsmeshes.bottom.gameObject.SetActive(false);

		visiblecolor = wordsmeshes.front.color;
	}

	void Update () 
	{

		if(words.Count>0)
		{
			nextword = true;
		}

		if(nextword)
		{
			nextword = false;
			if( state == States.idle )
			{
				StopCoroutine("WaitForNextWord");
				state = States.switching;

				switches++;

				wordsmeshes.back.gameObject.SetActive(false);
				wordsmeshes.bottom.gameObject.SetActive(false);

				wordsmeshes.top.gameObject.SetActive(true);

				wordsmeshes.top.text = this.words[0];
				wordsmeshes.top.color = this.colors[0];
				wordsmeshes.top.Commit();
				
			}
		}


		if(state == States.switching)
		{
			rotation.x -= speed*Time.deltaTime;

			if(Mathf.Abs(rotation.x)>=switches*90f)
			{
				// Snaps to the exact target so that any overshoot from a long frame doesn't carry
				// into later switches.
				rotation.x = switches*90f*-1f;
				SortWordMeshes();
				wordsmeshes.bottom.gameObject.SetActive(false);
				// The word now on front is the one written to top when this switch began, so it
				// leaves the queue here.
				words.Remove(wordsmeshes.front.text);
				colors.Remove(wordsmeshes.front.color);
				state = States.waitfornext;
				StartCoroutine("WaitForNextWord");					
			}
		}

		cube.localRotation = Quaternion.Euler(rotation);
	}

	IEnumerator WaitForNextWord ()
	{
		yield return new WaitForSeconds(waitfornext);
		if(words.Count <= 0)
		{
			Color col = visiblecolor;
			float t = 0f;
			while( t < hidetime )
			{
				
				// Alpha falls from the visible alpha toward 0 as t goes from 0 to hidetime; with
				// hidetime 0.25 and t 0.125, alpha is half.
				col.a = Mathf.Lerp(0f,visiblecolor.a,(hidetime-t)/hidetime);
				wordsmeshes.front.color = col;
				yield return new WaitForEndOfFrame();
				t+=Time.deltaTime;
			}
			wordsmeshes.front.gameObject.SetActive(false);
		}

		state = States.idle;
	}

	void SortWordMeshes()
	{
		tk2dTextMesh front = null;
		front = wordsmeshes.front;
		// Shifts the references one step to match the 90 degree roll: top becomes front, and the
		// old front becomes bottom, which Update then hides.
		wordsmeshes.front = wordsmeshes.top;
		wordsmeshes.top = wordsmeshes.back;
		wordsmeshes.back = wordsmeshes.bottom;
		wordsmeshes.bottom = front;
	}
}
