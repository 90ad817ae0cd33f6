/*
 * Each LateUpdate sets this object's local x from the parent sprite's size, while y and z come
 * from the start position.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class GUIAlignToParent : MonoBehaviour
{
	
	[SerializeField]
	private tk2dBaseSprite m_Parent;
	
	[SerializeField] 
	private Vector2 m_Offset = new Vector2(-2.0f, -2.0f);

	private Transform m_Transform;
	
	private Renderer m_Renderer;
	
	private Vector3 m_StartPosition;
	
	void Start ()
	{
		m_Transform = transform;
		m_Renderer = m_Parent.renderer;
		m_StartPosition = m_Transform.localPosition;
	}
	
	void LateUpdate ()
	{
		if (m_Renderer != null)
		{
			// Center to max is half the renderer's world width. For example, bounds from 0 to 8
			// give 4, and the default offset of -2 yields a local x of 2.
			m_Transform.localPosition = new Vector3(Mathf.Abs( m_Renderer.bounds.center.x - m_Renderer.bounds.max.x) + m_Offset.x,
			                                        m_StartPosition.y + m_Offset.y,
			                                        m_StartPosition.z);
		}
	}
}
