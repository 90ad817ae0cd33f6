/*
 * Holds one child object at this point, destroying any previous child and placing the new one at
 * the local origin.
 */
using UnityEngine;

public class MapBonusSpawnPoint : MonoBehaviour
{
	public int m_ID;
	private GameObject m_Child;

	public void SetChild(GameObject child)
	{
		if(m_Child != null)
		{
			Destroy(m_Child);
		}

		m_Child = child;
		
		m_Child.transform.parent = transform;
		m_Child.transform.localPosition = Vector3.zero;
	}

	public bool IsFree()
	{
		return m_Child == null;
	}
}
