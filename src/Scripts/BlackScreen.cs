/*
 * Fades a full-screen sprite in and out with a four-state machine. Callers raise showFlag or
 * hideFlag, and Update consumes each flag in the same frame. Update then moves alpha one step per
 * frame and raises OnShowed once the sprite is fully opaque. The object starts in the showed
 * state.
 */
using UnityEngine;

public class BlackScreen : MonoBehaviour
{
	public enum States
	{
		hided,
		showing,
		showed,
		hiding
	}

	public delegate void OnShowedDgt();
	public event OnShowedDgt OnShowed;

	public tk2dBaseSprite sprite;
	public float showhideSpeed = 0.5f;
	public States state = States.showed;

	[HideInInspector]
	public bool showFlag;
	[HideInInspector]
	public bool hideFlag;

	void Update()
	{
		if (showFlag)
		{
			showFlag = false;
			if (state != States.showed)
			{
				state = States.showing;
			}
		}
		// hideFlag is checked after showFlag, so if both are raised in one frame, hiding wins.
		if (hideFlag)
		{
			hideFlag = false;
			if (state != States.hided)
			{
				state = States.hiding;
			}
		}

		// showhideSpeed: seconds for a full fade
		float step = showhideSpeed > 0f ? Time.deltaTime / showhideSpeed : 1f;
		Color color = sprite.color;
		if (state == States.showing)
		{
			color.a = Mathf.Clamp(color.a + step, 0f, 1f);
			sprite.color = color;
			if (color.a >= 1f)
			{
				state = States.showed;
				if (OnShowed != null)
				{
					OnShowed();
				}
			}
		}
		else if (state == States.hiding)
		{
			color.a = Mathf.Max(0f, color.a - step);
			sprite.color = color;
			if (color.a <= 0f)
			{
				state = States.hided;
			}
		}
	}
}
