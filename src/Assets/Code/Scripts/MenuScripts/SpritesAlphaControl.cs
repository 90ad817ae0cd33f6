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
		tk2dBaseSprite[] array = sprites;
		foreach (tk2dBaseSprite tk2dBaseSprite in array)
		{
			MenuButtonGlowAnimate component = tk2dBaseSprite.GetComponent<MenuButtonGlowAnimate>();
			if (component != null)
			{
				if (component.glow != null)
				{
					component.glow.color = new Color(component.glow.color.r, component.glow.color.g, component.glow.color.b, 0f);
				}
				if (component.spriteglow != null)
				{
					component.spriteglow.color = new Color(component.spriteglow.color.r, component.spriteglow.color.g, component.spriteglow.color.b, 0f);
				}
				Object.Destroy(component);
			}
			tk2dBaseSprite.color = new Color(tk2dBaseSprite.color.r, tk2dBaseSprite.color.g, tk2dBaseSprite.color.b, alpha);
		}
		tk2dTextMesh[] array2 = texts;
		foreach (tk2dTextMesh tk2dTextMesh in array2)
		{
			MenuButtonGlowAnimate component2 = tk2dTextMesh.GetComponent<MenuButtonGlowAnimate>();
			if (component2 != null)
			{
				if (component2.glow != null)
				{
					component2.glow.color = new Color(component2.glow.color.r, component2.glow.color.g, component2.glow.color.b, 0f);
				}
				if (component2.spriteglow != null)
				{
					component2.spriteglow.color = new Color(component2.spriteglow.color.r, component2.spriteglow.color.g, component2.spriteglow.color.b, 0f);
				}
				Object.Destroy(component2);
			}
			tk2dTextMesh.color = new Color(tk2dTextMesh.color.r, tk2dTextMesh.color.g, tk2dTextMesh.color.b, alpha);
		}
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
