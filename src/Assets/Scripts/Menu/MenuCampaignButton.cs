/*
 * Shows a button while the server has info messages, labelled with the time until the first one
 * ends, and opens message dialogs for them. Ids already shown are kept in a static dictionary that
 * is loaded from and saved to PlayerPrefs, so each message pops up by itself once. A click shows
 * all of them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuCampaignButton : MonoBehaviour
{
	public tk2dTextMesh value;
	public tk2dTextMesh valueTime;

	int counter = 0;
	bool visible = true;
	
	/// <summary>
	/// Hides children, own renderers and colliders but keeps this component enabled, so Update can
	/// show the button again.
	/// </summary>
	private void SetVisible(bool on)
	{
		visible = on;
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(on);
		}
		foreach (Renderer r in GetComponents<Renderer>())
		{
			r.enabled = on;
		}
		foreach (Collider c in GetComponents<Collider>())
		{
			c.enabled = on;
		}
	}
	
	/// <summary>
	/// Static and filled in Start, so ShowMessages needs Start to have run first.
	/// </summary>
	static Dictionary<int, int> shown;
	
	void Start ()
	{
		GetComponent<tk2dUIItem>().OnClick += HandleOnClick;
		string shown_str = PlayerPrefs.GetString("shown_messages");
		string[] shown_delims = shown_str.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
		shown = new Dictionary<int, int>(shown_delims.Length);
		foreach (string it in shown_delims)
		{
			int id = 0;
			if (int.TryParse(it, out id))
			{
				shown.Add(id, 1);
			}
		}		
	}

	void HandleOnClick ()
	{
		ShowMessages(true);
	}
	
	void Update ()
	{
		if (ServerData.info_messages.Count > 0)
		{
			if (!visible)
			{
				SetVisible(true);
			}
			valueTime.text = string.Format("{0} {1}", Localization.GetTranslationForWord(Localization.GetWord("CAMPAIGN_BUTTON_TIME")), Words.GetEndingTimeHour(Util.GetUTCUnixTimeSecsLikeInt(), ServerData.info_messages[0].end));
			valueTime.Commit();
			counter++;
			// counter only grows, so the automatic popup fires once, on the 60th frame that has
			// messages.
			if (counter == 60)
			{
				ShowMessages(false);
			}
		}
		else
		{
			if (visible)
			{
				SetVisible(false);
			}
		}
	}

	public static void ShowMessages(bool force)
	{
		for (int i = ServerData.info_messages.Count - 1; i >=0; i--)
		{
			int k = 0;
			// force also shows messages already seen, but only new ids are recorded. Messages with
			// empty text are never recorded.
			if (!shown.TryGetValue(ServerData.info_messages[i].id, out k) || force)
			{
				if (!string.IsNullOrEmpty(ServerData.info_messages[i].text))
				{
					MessageGirl02Dialog dailog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
					dailog.SetHeader(string.Empty);
					dailog.SetMessage(ServerData.info_messages[i].text);
					dailog.Show();
					if (!shown.TryGetValue(ServerData.info_messages[i].id, out k))
					{
						shown.Add(ServerData.info_messages[i].id, 1);
					}
				}
			}
		}
		// Writes one id per line, the format Start parses back, so two stored ids give two lines.
		string[] sarr = new string[shown.Keys.Count];
		int j = 0;
		foreach (int it in shown.Keys)
		{
			sarr[j++] = it.ToString();
		}
		PlayerPrefs.SetString("shown_messages", string.Join("\n", sarr));
		PlayerPrefs.Save();	
	}
}
