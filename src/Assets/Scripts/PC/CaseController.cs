/*
 * Gives a spawned object a fixed push to the left and upward and a random spin, then destroys it
 * one second later.
 */
using UnityEngine;
using System.Collections;

public class CaseController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		rigidbody.AddForce(new Vector3(-80f, 40f, 0f));
		rigidbody.AddTorque(new Vector3(Random.Range(-50,50),Random.Range(-50,50),Random.Range(-50,50)));
		StartCoroutine("Lifetime");
	}
	
	IEnumerator Lifetime() {
		yield return new WaitForSeconds(1f);
			Destroy(gameObject);
	}
}
