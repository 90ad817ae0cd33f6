/*
 * Fills a button's mask in proportion to workedtime/worktime: 4 of 10 gives 0.4 × maskmaxvalue; a
 * zero worktime leaves the mask unchanged.
 */
using UnityEngine;

public class SpecialButton : MonoBehaviour
{
	public float maskmaxvalue;

	public tk2dUIMask mask;

	public void SetMask(float worktime, float workedtime)
	{
		if (worktime != 0f)
		{
			float progress = workedtime * 100f / worktime / 100f;
			mask.size = new Vector2(mask.size.x, maskmaxvalue * progress);
			mask.Build();
		}
	}
}
