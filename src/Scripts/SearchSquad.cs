/*
 * Subscribes a click handler to the attached button, but the handler does nothing.
 */
using UnityEngine;



public class SearchSquad : MonoBehaviour {
	
	tk2dUIItem button;
	
	// Use this for initialization
	void Start () {
		button = GetComponent<tk2dUIItem>();
		button.OnClick+=HandleOnClick;
	}
	
	void HandleOnClick () {
	
	}
}
