/*
 * Fades a group of sprites and text meshes together by setting their colour alpha. Update applies
 * alpha only when it differs from the last applied value, so changing the public field at run time
 * takes effect on the next frame.
 */
using UnityEngine;

public class SpritesAlphaControl : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	public tk2dBaseSprite[] sprites;

	public tk2dTextMesh[] texts;

	public MenuButtonGlowAnimate externalGlow;

	private float alpha_;

	private void Start()
	{
		alpha_ = alpha;
	}

	private void Update()
	{
		if (alpha != alpha_)
		{
			alpha_ = alpha;
			ApplyAlpha(alpha_);
		}
	}

	public void ApplyAlpha(float alpha)
	{
		foreach (tk2dBaseSprite sprite in sprites)
		{
			// A glow animator on a faded element has its glow alphas zeroed and is destroyed, so
			// later calls find none and only set alpha.
			MenuButtonGlowAnimate glowAnimate = sprite.GetComponent<MenuButtonGlowAnimate>();
			if (glowAnimate != null)
			{
				if (glowAnimate.glow != null)
				{
					glowAnimate.glow.color = new Color(glowAnimate.glow.color.r, glowAnimate.glow.color.g, glowAnimate.glow.color.b, 0f);
				}
				if (glowAnimate.spriteglow != null)
				{
					glowAnimate.spriteglow.color = new Color(glowAnimate.spriteglow.color.r, glowAnimate.spriteglow.color.g, glowAnimate.spriteglow.color.b, 0f);
				}
				Object.Destroy(glowAnimate);
			}
			// Keeps RGB and replaces only alpha.
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}
		foreach (tk2dTextMesh text in texts)
		{
			MenuButtonGlowAnimate glowAnimate = text.GetComponent<MenuButtonGlowAnimate>();
			if (glowAnimate != null)
			{
				if (glowAnimate.glow != null)
				{
					glowAnimate.glow.color = new Color(glowAnimate.glow.color.r, glowAnimate.glow.color.g, glowAnimate.glow.color.b, 0f);
				}
				if (glowAnimate.spriteglow != null)
				{
					glowAnimate.spriteglow.color = new Color(glowAnimate.spriteglow.color.r, glowAnimate.spriteglow.color.g, glowAnimate.spriteglow.color.b, 0f);
				}
				Object.Destroy(glowAnimate);
			}
			text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
		}
		// The external glow is touched only when it exists and maxglow − 0.95 exceeds alpha, e.g.
		// alpha below 0.05 for maxglow 1; each such call flips its enabled state.
		if (!(externalGlow != null) || !(externalGlow.maxglow - 0.95f > alpha))
		{
			return;
		}
		if (externalGlow.enabled)
		{
			externalGlow.enabled = false;
		}
		else if (!externalGlow.enabled)
		{
			externalGlow.enabled = true;
		}
	}
}
