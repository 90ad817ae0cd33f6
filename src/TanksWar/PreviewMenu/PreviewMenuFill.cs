/*
 * Component on a block's fill; Move finds it and hides its renderer.
 */
using UnityEngine;

public class PreviewMenuFill : MonoBehaviour {

	private void Start () {
	}	
	
	private void Update () {
	}
}
