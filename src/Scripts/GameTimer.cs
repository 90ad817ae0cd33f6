using UnityEngine;

// The round's time left in seconds: counts down once started, the server's ticks set it.
public class GameTimer : MonoBehaviour
{
	public int time;
	public tk2dTextMesh timeMesh;

	private bool started;
	private float nextTick;

	public void StartTimer()
	{
		started = true;
		nextTick = Time.time + 1f;
	}

	void Update()
	{
		if (!started)
			return;
		if (Time.time >= nextTick)
		{
			if (time > 0)
				time--;
			nextTick += 1f;
		}
		timeMesh.text = string.Format("{0:00}:{1:00}", time / 60, time % 60);
		timeMesh.Commit();
	}
}
