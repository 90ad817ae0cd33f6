/*
 * Writes the scene name set in the inspector into the static SniperArena.currentSceneName when the
 * object awakes.
 */
using UnityEngine;

public class SceneNameControl : MonoBehaviour 
{
	public SniperArena.SceneNames sceneName;
	void Awake () 
	{
		SniperArena.currentSceneName = sceneName;
	}
}
