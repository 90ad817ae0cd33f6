/*
 * Rotates this transform about Z in steps of zAngle. Each Rotate call raises the target to
 * iterations*zAngle, and Update moves toward it at speed degrees per second, clamping at the
 * target. If allowed, another step starts after waittime idle.
 */
using UnityEngine;

public class TransformTimerRotate : MonoBehaviour 
{
	public enum States
	{
		idle,
		rotate
	}

	public float speed = 360f;
	public float waittime = 1f;
	public float zAngle = 90f; 

	public bool allowautomaticrotate = true;

	public States state;

	public bool rotateflag;

	private float _oldtime;
	private int iterations;
	private Vector3 rotate;

	void Start ()
	{
		_oldtime = Time.time;
	}

	void Update ()
	{
		if(rotateflag)
		{
			rotateflag = false;
			Rotate();
		}
		
		if(state == States.idle && allowautomaticrotate && Mathf.Abs(_oldtime - Time.time) >= waittime)
		{
			Rotate();
		}
		
		if(state == States.rotate)
		{
			rotate.z += speed*Time.deltaTime;
			// With zAngle 90 and speed 360, each step takes a quarter second.
			if(rotate.z >= iterations*zAngle)
			{
				rotate.z = zAngle*iterations;
				_oldtime = Time.time;
				state = States.idle;
			}
		}
		transform.localRotation = Quaternion.Euler(rotate);
	}

	public void Rotate()
	{
		state = States.rotate;
		iterations++;
	}
}
