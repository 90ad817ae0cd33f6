/*
 * Each frame sets local x to twice the distance from the parent renderer's bounds centre to its
 * right edge. For example, with bounds 1 to 5, x becomes 4. Y and z are kept.
 */
using UnityEngine;

public class GUIAlign : MonoBehaviour
{
	
	[SerializeField]
	private tk2dBaseSprite m_Parent;
	
	private Transform m_Transform;
	
	private Renderer m_Renderer;
	
	void Start ()
	{
		m_Transform = transform;
		m_Renderer = m_Parent.renderer;
	}
	
	void Update ()
	{
		if (m_Renderer != null)
		{
			m_Transform.localPosition = new Vector3(Mathf.Abs( m_Renderer.bounds.center.x - m_Renderer.bounds.max.x) * 2.0f,
			                                        m_Transform.localPosition.y,
			                                        m_Transform.localPosition.z);
		}
	}
}
