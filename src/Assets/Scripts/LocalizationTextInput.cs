/*
 * Puts the translation of emptyWordIndex into the placeholder text of a tk2dUITextInput on the
 * same object, and redoes it whenever Localization raises OnRefresh until this object is
 * destroyed.
 */
using UnityEngine;

public class LocalizationTextInput : MonoBehaviour 
{
	private tk2dUITextInput input;
	public string emptyWordIndex = string.Empty;

	// Use this for initialization
	void Awake () 
	{
		SetWord();
		Localization.OnRefresh += OnRefresh;
	}
	
	
	private void SetWord()
	{
		if (input == null)
		{
			input = GetComponent<tk2dUITextInput>();
		}
		string word = Localization.GetTranslationForWord(Localization.GetWord( emptyWordIndex ));
		// Without a text input the translation is computed and then dropped.
		if (input != null)
		{
			input.emptyDisplayText = word;
		}
	}

	private void OnRefresh()
	{
		SetWord();
	}

	void OnDestroy()
	{
		Localization.OnRefresh -= OnRefresh;
	}
}
