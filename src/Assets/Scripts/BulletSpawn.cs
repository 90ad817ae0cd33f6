/*
 * Registers this transform as the root GameEnemy's bullet spawn point.
 */
using UnityEngine;

public class BulletSpawn : MonoBehaviour
{
	void Start()
	{
		transform.root.GetComponent<GameEnemy>().bulletSpawn = transform;
	}
}
