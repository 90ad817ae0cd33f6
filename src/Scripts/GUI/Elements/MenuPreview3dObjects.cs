/*
 * Holds 3D preview objects with their shown and hidden scales; Start overwrites every element's
 * scales with one and zero, replacing inspector values.
 */
using UnityEngine;

public class MenuPreview3dObjects : MonoBehaviour {
	[System.Serializable] public class PreviewElement3D {
		public Transform	obj;
		
		public Vector3 showScale;
		public Vector3 hideScale;
	};
	
	public PreviewElement3D[]	elements;
	
	// Use this for initialization
	void Start () {
		foreach(var el in elements)
		{
			el.showScale = Vector3.one;
			el.hideScale = Vector3.zero;
		}
	}
}
