/*
 * Holds an enemy spawn slot's id, difficulty weight, pose and placed enemy; on Start it turns
 * horizontally to face the Player-tagged object, and Reset destroys the enemy and all children.
 */
using UnityEngine;

public class GameSpawnPoint : MonoBehaviour
{
	public enum Weights {
				VeryEasy,
				Easy,
				Medium,
				Hard,
				VeryHard
		}

	public int id;
	public Weights weight;
	public GameEnemy enemy;
	public EnemyAnimationControl.Pose pose;

		void Start() {
				GameObject enemy = GameObject.FindGameObjectWithTag("Player");
				Vector3 targetPosition = enemy.transform.position - transform.position;
		targetPosition.y = 0;
				Quaternion targetRotation = Quaternion.LookRotation(targetPosition);			
				transform.rotation = targetRotation;
		}
		
	public void Reset() {
				Destroy(enemy.gameObject);
				enemy = null;
				foreach(Transform child in transform) {
						Destroy(child.gameObject);
				}
		}
}
