/*
 * Resolves a bullet's arrival at its target: it spawns a blood effect when the target is an enemy
 * body part, then hands the bullet back to its GameShoot for destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBullet : MonoBehaviour {
    public GameObject target;
    public GameShoot parentScript;
    public GameObject bloodPrefab;

    private static Dictionary<string, int> im;

    public void OnTarget() {
        if (target != null) {
            bool enemyHit = false;
            // Enemy hits are recognised by the four enemy tags or, failing those, by a name
            // containing HitTransform; blood spawns at the bullet's position and rotation.
            switch(target.tag){
                case "EnemyHead":
                    enemyHit = true;
                break;
                case "EnemyBody":
                    enemyHit = true;
                break;
                case "EnemyArms":
                    enemyHit = true;
                break;
                case "EnemyLegs":
                    enemyHit = true;
                break;
                default:
                    enemyHit = false;
                break;
            }
            if (!enemyHit && target.name.Contains("HitTransform")){
                enemyHit = true;
            }
            if(enemyHit)
                Instantiate(bloodPrefab, transform.position, transform.rotation);
        }
        // The bullet is handed back even with no target, as long as a parent script is set.
        if (parentScript != null)
            parentScript.DestroyBullet(gameObject);
    }
}
