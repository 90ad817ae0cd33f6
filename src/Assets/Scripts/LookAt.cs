/*
 * Each frame turns this object so that its forward axis points at the target's position.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
	public Transform target;

	private void Update()
	{
		transform.LookAt( target.position );
	}
}
