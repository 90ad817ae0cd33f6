/*
 * Builds a timed info message from a server object: an id, start and end times narrowed from long
 * to int, and one text per known language, read from keys named text_ plus the uppercased language
 * code.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfoMessage
{
	public int id;
	public int start;
	public int end;

	private Dictionary<string, string> _text;

	public InfoMessage(ISFSObject o)
	{
		string[] keys = o.GetKeys();
		this.id = o.GetInt("id");
		this.start = (int)o.GetLong("start");
		this.end = (int)o.GetLong("end");
		this._text = new Dictionary<string, string>();
		foreach (Localization.Language current in Localization.languages)
		{
			if (o.ContainsKey("text_" + current.str_id.ToUpper()))
			{
				this._text.Add(current.str_id, o.GetUtfString("text_" + current.str_id.ToUpper()));
			}
		}
	}

	public string text
	{
		get
		{
			// Empty when the current language has no text.
			if (!this._text.ContainsKey(Localization.currentLanguage))
			{
				return string.Empty;
			}
			return this._text[Localization.GetCurrentLanguage()];
		}
	}
}
