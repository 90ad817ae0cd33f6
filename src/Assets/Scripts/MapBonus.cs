/*
 * A shootable map bonus. Hit destroys it when given its own game object, first raising OnBonusHit
 * and spawning a particle effect. OnDestroy raises OnBonusDestroy on any destruction and then
 * drops all handlers.
 */
using System;
using UnityEngine;

public class MapBonus : MonoBehaviour
{
	//STAMINA = 0, DOLLARS01 = 1, DOLLARS02 = 2, CRYSTALS = 3, 
	//HEALTH = 4, BATTERY = 5, ADRENALINE = 6, BULLET = 7, ASSISTANT = 8
	public enum MapBonusType
	{
		/// <summary>
		/// Numbers are explicit because Unity stores serialized enum fields by value, so
		/// renumbering changes existing data.
		/// </summary>
		Stamina = 0,
		Dollars01 = 1,
		Dollars02 = 2,
		Crystals = 3,					
		Health = 4,
		Battery = 5,
		Adrenaline = 6,
		Bullet = 7,
		Assistant = 8
	}

	public int spawnid;
	public Transform shootpoint;

	[SerializeField]
	private MapBonusType m_BonusType;

	[SerializeField]
	private ParticleSystem m_DestroyEffect;
	private static Vector3 DESTROY_EFFECT_OFFSET = new Vector3(0f, 1f, 0f);

	public MapBonusType BonusType 
	{
		get { return m_BonusType; }
		set { m_BonusType = value; }
	}

	public event Action<GameObject> OnBonusHit;
	public event Action OnBonusDestroy;

	public void Hit(GameObject go)
	{
		// Calls that name another object are ignored.
		if (go != null && go == gameObject)
		{
			if (OnBonusHit != null)
			{
				OnBonusHit(gameObject);
			}

			PlayDestroyEffect();
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		if (OnBonusDestroy != null)
		{
			OnBonusDestroy();
		}
		// Both events are cleared after the final notification.
		OnBonusDestroy = null;
		OnBonusHit = null;
	}
	
	public void PlayDestroyEffect()
	{
		if (m_DestroyEffect != null)
		{
			// The effect appears one unit above the bonus, with a ParticleSystemLifeTime component
			// added to its object.
			ParticleSystem effect = (ParticleSystem)Instantiate(m_DestroyEffect, transform.position + DESTROY_EFFECT_OFFSET, transform.rotation);
			effect.gameObject.AddComponent<ParticleSystemLifeTime>();
		}
	}
}
