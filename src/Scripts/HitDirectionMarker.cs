using UnityEngine;

// Shows for a while an arrow turned towards the point the player was hit from.
public class HitDirectionMarker : MonoBehaviour
{
	public Transform player;
	public GameObject marker;
	public float showTime = 1f;

	public void ShowMarker(Vector3 position)
	{
		Vector3 d = position - player.position;
		Vector3 forward = player.rotation * Vector3.forward;
		Vector3 left = player.rotation * Vector3.left;
		double angle = System.Math.Atan2(d.x * left.x + d.y * left.y + d.z * left.z, d.x * forward.x + d.y * forward.y + d.z * forward.z);
		marker.transform.localRotation = Quaternion.Euler(0f, 0f, (float)(angle * 180 / System.Math.PI));
		marker.SetActive(true);
		CancelInvoke();
		Invoke("HideMarker", showTime);
	}

	void HideMarker()
	{
		marker.SetActive(false);
	}
}
