/*
 * Shows the translation of wordIndex in the required tk2dTextMesh and rewrites it whenever
 * Localization raises OnRefresh.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class LocalizationTextMesh : MonoBehaviour 
{

	private tk2dTextMesh textMesh;
	public string wordIndex = string.Empty;

	// Use this for initialization
	void Start () 
	{
		SetWord();
		Localization.OnRefresh += OnRefresh;
	}


	void SetWord()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		string word = Localization.GetTranslationForWord(Localization.GetWord( wordIndex ));
		// maxChars is set to the word length so the whole translation fits; Commit applies the
		// change.
		textMesh.maxChars = word.Length;
		textMesh.text = word;
		textMesh.Commit();
	}

	public void OnRefresh()
	{
		SetWord();
	}

	void OnDestroy()
	{
		Localization.OnRefresh -= OnRefresh;
	}
}
