using UnityEngine;

/// <summary>
/// Applies alpha to every text mesh under this object, but only in frames where the value changed.
/// </summary>
public class ChatMessage : MonoBehaviour
{
	public tk2dTextMesh namemesh;
	public tk2dTextMesh messagemesh;

	/// <summary>
	/// Starts different from alpha, so the first Update always applies the value.
	/// </summary>
	private float oldalpha = 0.0f;
	public float alpha = 1.0f;

	void Update()
	{
		if (alpha != oldalpha)
		{
			tk2dTextMesh[] meshs = gameObject.GetComponentsInChildren<tk2dTextMesh>();
			foreach (tk2dTextMesh mesh in meshs)
			{
				mesh.color = new Color(mesh.color.r, mesh.color.g, mesh.color.b, alpha);
				mesh.Commit();
			}
			oldalpha = alpha;
		}
	}
}
