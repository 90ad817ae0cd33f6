/*
 * Unity component that keeps one public, Inspector-editable language string.
 */
using UnityEngine;

public class Languages : MonoBehaviour {
	
	public string language;
	
}
