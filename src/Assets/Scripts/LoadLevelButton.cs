/*
 * Loads the scene named by levelName when this object's tk2dUIItem is clicked.
 */
using UnityEngine;

public class LoadLevelButton: MonoBehaviour
{
	public string levelName;
	
	private tk2dUIItem btn;
	void Start()
	{
		btn = GetComponent<tk2dUIItem>();
		btn.OnClick += LoadLevel;
	}

	void LoadLevel()
	{
		Application.LoadLevel( levelName );
	}
}
