/*
 * Drives one enemy figure in a shooting scene: each frame it turns on the horizontal plane toward
 * a dummy, the player or the ghost sniper, depending on lookAt, and on request it fires bullets
 * that fly in a straight line to a position fixed at the moment of firing. Health is set from
 * outside through TakeDamage, Heal and Die, and TakeDamage and Die play the matching animation
 * when the animation component is present. Die also asks GameSpawnPoints, three seconds later, to
 * remove this enemy by name. Bullets in flight are kept in a list so that OnDestroy can remove any
 * that outlive the enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEnemy : MonoBehaviour
{
    public float rotateSpeed = 10;
    public enum ShootTypes
    {
        ToFree,
        ToPlayer,
        ToGhost
    }
    public Transform lookAtDummy;
    public Transform forwardTarget;
    public Transform bulletSpawn;
    public Transform hitTransform;
    public GameObject bulletPrefab;
    public int team;
    public string nameEnemy;
    public int spawnPoint;
    public double health;
    public string lookAt;
    public int kills;
    public int deaths;
    public double camouflage;
    GameObject gamePlayer;
    GameObject ghostSniper;
    EnemyAnimationControl animationControl;
    private GameObject m_Child;

    /// <summary>
    /// Bullets currently in flight; BulletMove adds and removes them, and OnDestroy destroys
    /// whatever remains.
    /// </summary>
    private List<GameObject> bullets = new List<GameObject>();

    public float hideChance
    {
        get
        {
            // Camouflage minus the active helmet's seekpowerTech, narrowed from double to float;
            // it goes negative when the helmet value is larger than camouflage.
            return (float)(camouflage - Helmets.GetActiveHelmet().attributes.seekpowerTech);
        }
    }

    public void ClearChild()
    {
        if (m_Child != null)
        {
            GameObject.Destroy(m_Child);
        }
    }
	
	/// <summary>
	/// Replaces any previous child with the given object, parents it to this enemy and raises it by
	/// pose: 0.8 lying, 1.3 sitting, 2 standing; a pose not listed keeps the child's local
	/// position.
	/// </summary>
	public void SetChild(GameObject child, EnemyAnimationControl.Pose pose)
	{
		if (m_Child != null)
		{
			GameObject.Destroy(m_Child);	
		}
		m_Child = child;
		m_Child.transform.parent = transform;
		
		switch (pose)
		{
		case EnemyAnimationControl.Pose.LYING:
			m_Child.transform.localPosition = new Vector3 (0, 0.8f, 0);
			break;
		case EnemyAnimationControl.Pose.SIT:
			m_Child.transform.localPosition = new Vector3 (0, 1.3f, 0);
			break;
		case EnemyAnimationControl.Pose.STAND:
			m_Child.transform.localPosition = new Vector3 (0, 2, 0);
			break;
		}
		
	}
	
    // Use this for initialization
    void Start()
    {
        animationControl = GetComponent<EnemyAnimationControl>();
        gamePlayer = GameObject.FindGameObjectWithTag("Player");
        ghostSniper = GameObject.FindGameObjectWithTag("GhostSniper");
        animationControl.PlayAnimation(EnemyAnimationControl.Anim.IDLE);
    }

    public string GetName()
    {
        return nameEnemy;
    }

    /// <summary>
    /// h is the new health value, not an amount to subtract; negatives become 0, and the damage
    /// animation plays only while health stays above 0 and after Start has cached the animation
    /// component.
    /// </summary>
    public void TakeDamage(double h)
    {
        if (h < 0)
        {
            h = 0;
        }
        health = h;
        if (health > 0 && animationControl != null)
        {
            animationControl.PlayAnimation(EnemyAnimationControl.Anim.DAMAGE);
        }
    }

    public void Heal()
    {
        health = 100;
    }

    public void Die(GameSpawnPoints spawnPoints)
    {
		health = 0;
        if (animationControl != null)
        {
            animationControl.PlayAnimation(EnemyAnimationControl.Anim.DIE);
        } else
        {
            Debug.LogWarning("anim control is null");
        }
        // The coroutine is started by name with its single argument, so removal waits three
        // seconds, while ClearChild on the next line drops the child at once.
        StartCoroutine("DeleteAfterTime", spawnPoints);
        ClearChild();
    }

    IEnumerator DeleteAfterTime(GameSpawnPoints spawnPoints)
    {
        yield return new WaitForSeconds(3);
        // Looks the enemy up again by name, so nothing happens if spawnPoints already removed it
        // during the wait.
        GameEnemy enemy = spawnPoints.GetEnemyViaName(nameEnemy);
        if (enemy != null)
        {
            spawnPoints.RemoveEnemy(nameEnemy);
        }
    }

    public void Shoot(ShootTypes shootType, float bulletSpeed)
    {
        if (animationControl != null)
        {
            animationControl.PlayAnimation(EnemyAnimationControl.Anim.SHOOT);
            // Re-finds the ghost sniper when the cached reference is missing or destroyed; its
            // position is read before the switch, so it must exist even for ToFree and ToPlayer
            // shots.
            if (!ghostSniper)
            {
                ghostSniper = GameObject.FindGameObjectWithTag("GhostSniper");
            }
            Vector3 targetPos = ghostSniper.transform.position;
            switch (shootType)
            {
                case ShootTypes.ToFree:
                    {
                        targetPos = forwardTarget.position;
                        break;
                    }
                case ShootTypes.ToGhost:
                    {
                        targetPos = ghostSniper.transform.position;
                        break;
                    }
                case ShootTypes.ToPlayer:
                    {
                        targetPos = gamePlayer.GetComponent<GameScopeControl>().gunCamera.transform.position;
                        break;
                    }
                default:
                    {
                        Debug.LogWarning("Shoot type not recognized");
                        break;
                    }
            }
            StartCoroutine(BulletMove(bulletSpeed, targetPos));
        }
    }

    IEnumerator BulletMove(float bulletSpeed, Vector3 target)
    {
        GameObject bullet = Instantiate(bulletPrefab, bulletSpawn.transform.position, bulletSpawn.transform.rotation) as GameObject;
        bullets.Add(bullet);
        bullet.transform.LookAt(target);
        // Flight time in seconds from straight-line distance, e.g. 50 units at speed 100 gives 0.5
        // s; the target is fixed here, so the bullet does not follow a moving target.
        float movingTime = Vector3.Distance(bullet.transform.position, target) / bulletSpeed;
        var bulletSpawnTemp = new GameObject("bulletspawntemp");
        bulletSpawnTemp.transform.position = bulletSpawn.transform.position;
        float t = 0;
        while (t < movingTime)
        {
            if (bullet != null)
            {
                bullet.transform.position = Vector3.Lerp(bulletSpawnTemp.transform.position, target, t / movingTime);
            } else
            {
                Debug.LogWarning("Bullet not found");
                yield break;
            }
            yield return new WaitForEndOfFrame();
            // t advances after the yield, so the last position drawn is just short of the target
            // before the bullet is destroyed.
            t += Time.deltaTime;
        }
        bullets.Remove(bullet);
        Destroy(bullet);
        Destroy(bulletSpawnTemp);
    }

    void Update()
    {
        // Each branch flattens the direction to the horizontal plane so the enemy only yaws; Slerp
        // by deltaTime times rotateSpeed, e.g. 10 at 60 fps, closes about a sixth of the remaining
        // angle per frame.
        if (lookAt == string.Empty)
        {
            var lookVector = lookAtDummy.position - transform.position;
            lookVector.y = 0;
            var lookRot = Quaternion.LookRotation(lookVector);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * rotateSpeed);
        }
        else if (lookAt == SAUser.DEVICE_ID)
        {
            var lookVector = gamePlayer.transform.position - transform.position;
            lookVector.y = 0;
            var lookRot = Quaternion.LookRotation(lookVector);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * rotateSpeed);
        }
        else
        {
			var lookVector = ghostSniper.transform.position - transform.position;
			lookVector.y = 0;
			var lookRot = Quaternion.LookRotation(lookVector);
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * rotateSpeed);
        }
    }

    void OnDestroy()
    {
        // Destroys bullets still in flight, because their BulletMove coroutines stop along with
        // this component and would never reach their own Destroy.
        bullets.ForEach(delegate(GameObject child)
        {
            Destroy(child);
        });
    }
}
