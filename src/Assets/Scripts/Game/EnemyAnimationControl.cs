/*
 * Builds the enemy model for the pose from EnemyCharacter.enemy's prefabs and plays clips named
 * after Anim values. The model is made once, in Start or in the first PlayAnimation, whichever
 * succeeds first.
 */
using UnityEngine;

public class EnemyAnimationControl : MonoBehaviour
{
	public enum Pose
	{
		STAND,
		SIT,
		LYING
	}

	public enum Anim
	{
		IDLE,
		DAMAGE,
		SHOOT,
		DIE
	}

	public Pose pose;
	[HideInInspector]
	public Anim anim;

	private GameObject model;
	private Animation animations;

	void Start()
	{
		CreateModel();
	}

	public void PlayAnimation(Anim newAnim)
	{
		// DIE is final, so later requests are ignored.
		if (anim == Anim.DIE)
		{
			return;
		}
		anim = newAnim;
		CreateModel();
		if (animations != null)
		{
			// The clip is named by the enum value, e.g. "SHOOT".
			animations.Play(newAnim.ToString());
		}
	}

	// the enemy's body for its pose, from the downloaded enemy prefabs
	private void CreateModel()
	{
		if (model != null)
		{
			return;
		}
		GameObject prefab = EnemyCharacter.enemy.standPrefab;
		if (pose == Pose.SIT)
		{
			prefab = EnemyCharacter.enemy.sitPrefab;
		}
		else if (pose == Pose.LYING)
		{
			prefab = EnemyCharacter.enemy.lyingPrefab;
		}
		// If the prefab isn't loaded yet, no model is made; the next PlayAnimation tries again,
		// and until then no clip plays.
		if (prefab == null)
		{
			return;
		}
		model = (GameObject)Instantiate(prefab);
		model.transform.parent = transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		animations = model.GetComponentInChildren<Animation>();
	}
}
