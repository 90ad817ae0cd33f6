using UnityEngine;

// Removes a one-shot particle effect once it has played.
public class ParticleSystemLifeTime : MonoBehaviour
{
	public float lifeTime = 5f;

	void Start()
	{
		Invoke("End", lifeTime);
	}

	void End()
	{
		Destroy(gameObject);
	}
}
