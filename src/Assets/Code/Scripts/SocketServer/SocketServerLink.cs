/*
 * Finds the scene's SocketServer component and keeps one persistent link object across scene
 * loads. Instance looks up an object named SocketServer on demand and caches it; a failed lookup
 * is swallowed and yields null.
 */
using UnityEngine;

public class SocketServerLink : MonoBehaviour
{
	private static SocketServer ss;

	public static SocketServer Instance
	{
		get
		{
			// Unity's null check also treats a destroyed component as null, so a lost server is
			// looked up again.
			if (ss == null)
			{
				try
				{
					ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
				}
				catch
				{
				}
			}
			return ss;
		}
	}

	private void Awake()
	{
		SocketServerLink[] links = (SocketServerLink[])Object.FindObjectsOfType(typeof(SocketServerLink));
		// A link that finds another already present destroys its own object; the remaining one is
		// kept alive across scene loads.
		if (links.Length > 1)
		{
			Object.Destroy(base.gameObject);
		}
		else if (Application.isPlaying)
		{
			Object.DontDestroyOnLoad(base.gameObject);
		}
	}

	private void Start()
	{
		try
		{
			ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
		}
		catch
		{
			Debug.LogWarning("Cant find SocketServer GameObject and Component");
		}
	}

	public static SocketServer GetServer()
	{
		// Unlike Instance, this never searches; it returns null until Start or Instance has cached
		// the server.
		if (ss != null)
		{
			return ss;
		}
		return null;
	}
}
