/*
 * Instantiates dialog prefabs as children of centerPosition. A dialog counts as open exactly while
 * it is such a child, so closing it means unparenting it and destroying it. The static Instance is
 * set in Awake and cleared only by that same object's OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCamera : MonoBehaviour
{
	public static DialogCamera Instance;

	public Transform centerPosition;
	public List<GameObject> dialogPrefabs = new List<GameObject>();

	// the open dialogs, oldest first
	public List<GameObject> dialogs
	{
		// Rebuilt on every get from the current children, so keep the result only briefly.
		get
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Transform child in centerPosition)
			{
				list.Add(child.gameObject);
			}
			return list;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public T CreateDailog<T>() where T : Component
	{
		// The first pass needs T exactly, so a prefab whose component is a subclass of T is taken
		// only by the second pass.
		GameObject prefab = dialogPrefabs.Find(p => p != null && p.GetComponent<T>() != null && p.GetComponent<T>().GetType() == typeof(T));
		if (prefab == null)
		{
			prefab = dialogPrefabs.Find(p => p != null && p.GetComponent<T>() != null);
		}
		if (prefab == null)
		{
			Debug.LogError("Dialog prefab with " + typeof(T).Name + " not found");
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = centerPosition;
		go.transform.localPosition = Vector3.zero;
		return go.GetComponent<T>();
	}

	public void CloseDialog(GameObject dialog)
	{
		if (dialog == null)
		{
			return;
		}
		// Unparenting first drops the dialog from dialogs at once, because Destroy only takes
		// effect at the end of the frame.
		dialog.transform.parent = null;
		Destroy(dialog);
	}

	public void CloseAllWarningDialogs()
	{
		// The true argument also closes inactive warning dialogs.
		foreach (WarningDialog warning in centerPosition.GetComponentsInChildren<WarningDialog>(true))
		{
			CloseDialog(warning.gameObject);
		}
	}
}
