/*
 * Posts the fields as a form to SniperArena.WEBSERVERADRESS with zendAction appended, then passes
 * the parsed JSON to OnResponse subscribers. Send starts the coroutine. On a transport error the
 * handlers still run, but with a null node.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class WebFormRequest : MonoBehaviour
{
	public class Field
	{
		public string name;
		public string value;
	}

	public delegate void OnResponseDgt(JSONNode node);
	public event OnResponseDgt OnResponse;

	public string zendAction;
	public Field[] fields;

	public void Send()
	{
		StartCoroutine(Post());
	}

	IEnumerator Post()
	{
		WWWForm form = new WWWForm();
		if (fields != null)
		{
			foreach (Field f in fields)
			{
				if (f != null)
					form.AddField(f.name, f.value ?? string.Empty);
			}
		}

		WWW www = new WWW(SniperArena.WEBSERVERADRESS + zendAction, form);
		yield return www;

		JSONNode node = null;
		if (string.IsNullOrEmpty(www.error))
			node = JSON.Parse(www.text);
		else
			Debug.LogWarning("WebFormRequest " + zendAction + " error: " + www.error);

		if (OnResponse != null)
			OnResponse(node);
	}
}
