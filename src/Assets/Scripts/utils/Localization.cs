/*
 * Stores the languages sent by the server and translated words keyed by index and then language
 * code. SetupWord must create a word before AddTranslate can fill it, and lookups read the
 * language chosen through SetCurrentLanguage. Refresh only notifies OnRefresh subscribers.
 */
using Sfs2X.Entities.Data;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	public delegate void OnEventDgt();

	public static Localization.OnEventDgt OnRefresh;

	public static string currentLanguage;

	private static Dictionary<string, Dictionary<string, string>> words = new Dictionary<string, Dictionary<string, string>>();

	public static List<Localization.Language> languages = new List<Localization.Language>();

	public static void SetupLanguages(ISFSArray list)
	{
		// Replaces the whole list; a language's position in it is what SetCurrentLanguage(int)
		// uses.
		Localization.languages.Clear();
		for (int i = 0; i < ((System.Collections.ICollection)list).Count; i++)
		{
			ISFSObject sFSObject = list.GetSFSObject(i);
			Localization.Language item = new Localization.Language(sFSObject);
			Localization.languages.Add(item);
		}
	}

	public static int FindLanguageID(string lang)
	{
		foreach (Localization.Language current in Localization.languages)
		{ 
			if (current.str_id == lang)
			{
				return current.id;
			}
		}
		// Unknown codes fall back to id 1.
		return 1;
	}

	public static bool LanguagesLoaded()
	{
		return 0 < Localization.languages.Count;
	}

	public static Localization.Language FindLanguage(string lang)
	{
		foreach (Localization.Language current in Localization.languages)
		{
			if (current.str_id == lang)
			{
				return current;
			}
		}
		return null;
	}

	public static void Refresh()
	{
		if (Localization.OnRefresh != null)
		{
			Localization.OnRefresh();
		}
	}

	public static void SetupWord(string index)
	{
		Dictionary<string, string> value = new Dictionary<string, string>();
		// Overwrites any existing entry, so calling it again drops the translations already added
		// for that index.
		Localization.words[index] = value;
	}

	public static bool AddTranslate(string index, string word, string lang)
	{
		Dictionary<string, string> word2 = Localization.GetWord(index);
		if (word2 == null)
		{
			return false;
		}
		// Turns the two-character sequence backslash-n into a real newline; adding the same
		// language twice keeps the last text.
		word2[lang] = word.Replace("\\n", "\n");
		return true;
	}

	public static Dictionary<string, string> GetWord(string index)
	{
		if (Localization.words.ContainsKey(index))
		{
			return Localization.words[index];
		}
		return null;
	}

	public static string GetTranslationForWord(Dictionary<string, string> word)
	{
		// Returns an empty string for an unknown word or for a language with no translation.
		if (word == null)
		{
			return string.Empty;
		}
		if (!word.ContainsKey(Localization.currentLanguage))
		{
			return string.Empty;
		}
		return word[Localization.currentLanguage];
	}

	public static void SetCurrentLanguage(string lang)
	{
		Localization.currentLanguage = lang;
		Debug.Log("Language = " + lang);
	}

	public static void SetCurrentLanguage(int lang)
	{
		// lang is a position in the list, not a Language.id; out-of-range values only log and
		// leave the language unchanged.
		if (lang >= 0 && lang < Localization.languages.Count)
		{
			Localization.currentLanguage = Localization.languages[lang].str_id;
			Debug.Log("Language = " + Localization.currentLanguage);
		}
		else
		{
			Debug.Log("Invalid language id: " + lang);
		}
	}

	public static string GetCurrentLanguage()
	{
		return Localization.currentLanguage;
	}

	public class Language
	{
		public int id;
		public int flag_id;
		public string str_id;
		public string name;
		public bool enabled;
		public Language(ISFSObject o)
		{
			this.id = o.GetInt("id");
			this.flag_id = o.GetInt("flag_id");
			this.str_id = o.GetUtfString("str_id");
			this.name = o.GetUtfString("name");
			// Any nonzero enabled value counts as enabled.
			this.enabled = (o.GetInt("enabled") != 0);
		}
	}
}
