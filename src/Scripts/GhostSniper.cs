/*
 * Shoot turns a target name into a transform, then BulletMove spawns a bullet here and slides it
 * to that point at bulletSpeed. Bonus targets are matched by the number after the last '#' among
 * all MapBonus objects. Other names go to spawnPoints, and unknown targets fire nothing.
 */
using UnityEngine;
using System.Collections;

// Stands for the players that are not on this screen: fires their shots at an enemy or a map bonus.
public class GhostSniper : MonoBehaviour
{
	public GameSpawnPoints spawnPoints;
	public GameObject bulletPrefab;

	public void Shoot(string target, float bulletSpeed)
	{
		Transform targetTransform = null;
		if (target.Contains("Bonus"))
		{
			// "Bonus#3" gives spawn id 3. int.Parse throws if the text after '#' is not a whole
			// number.
			int spawnid = int.Parse(target.Substring(target.LastIndexOf('#') + 1));
			foreach (MapBonus bonus in FindObjectsOfType(typeof(MapBonus)))
			{
				// The loop doesn't break, so if several bonuses share an id, the last one found is
				// used.
				if (bonus.spawnid == spawnid)
				{
					targetTransform = bonus.shootpoint != null ? bonus.shootpoint : bonus.transform;
				}
			}
		}
		else
		{
			GameEnemy enemy = spawnPoints.GetEnemyViaName(target);
			if (enemy != null)
			{
				targetTransform = enemy.hitTransform;
			}
		}
		if (targetTransform != null)
		{
			// The target's position is read once here, so the bullet doesn't follow a target that
			// moves.
			StartCoroutine(BulletMove(bulletSpeed, targetTransform.position));
		}
	}

	IEnumerator BulletMove(float bulletSpeed, Vector3 target)
	{
		Vector3 start = transform.position;
		GameObject bullet = Instantiate(bulletPrefab, start, transform.rotation) as GameObject;
		bullet.transform.LookAt(target);
		float movingTime = Vector3.Distance(start, target) / bulletSpeed;
		// The loop also ends early if something else destroys the bullet. Time advances by
		// Time.deltaTime each frame, so the bullet's last drawn position is just short of the
		// target.
		for (float t = 0; t < movingTime && bullet != null; t += Time.deltaTime)
		{
			bullet.transform.position = Vector3.Lerp(start, target, t / movingTime);
			yield return new WaitForEndOfFrame();
		}
		Destroy(bullet);
	}
}
