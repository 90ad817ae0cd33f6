/*
 * Drives a two-layer health bar from health in the range 0 to 2: each frame a smoothed copy of
 * health fills the normal bar up to 1 and the bonus bar with the part above 1. Update then shows
 * the glow while any bonus remains, colours the bar by how full the normal part is, forces red
 * while the health booster is on, and plays a one-shot effect when bonuseffect is set. The effect
 * pushes health to 2, restores the effect sprites to their authored scales and shrinks them back
 * until they are smaller than one.
 */
using UnityEngine;

public class GameHealthEnergy : MonoBehaviour
{
	[Range(0.0f, 2.0f)]
	public float health = 0.0f;

    public GameObject cornierMask;
    public tk2dSlicedSprite effectbg1;
    public tk2dSlicedSprite effectbg2;
    public tk2dUIProgressBar normalbar;
    public tk2dUIProgressBar bonusbar;
    public tk2dSlicedSprite borderhealth;
    public GameObject glow;
    public Color middlecolor;
    public Color lowcolor;
    public Color diecolor;
    public bool bonuseffect;
    public Vector3 hideeffectscale;
    
    private float health_ = 0.0f;
    private float healthnormal_ = 0.0f;
    private float healthbonus_ = 0.0f;
    private Color normalcolor;
    private float velo = 0;
    private Vector3[] velovector = new Vector3[2];
    private bool bonuseffect_ = false;
    private Vector3 effectbg1scale_;
    private Vector3 effectbg2scale_;

    public float animvaluespeed = 10;
    public float animeffectspeed = 10;

    /// <summary>
    /// Clamped to 0..1 on every set, so values pushed in from the smoothed health never leave the
    /// bar's range.
    /// </summary>
    public float healthnormal
	{
		set
		{
			healthnormal_ = value;
			if (healthnormal_ < 0)
			{
				healthnormal_ = 0;
			}
			if (healthnormal_ > 1)
			{
				healthnormal_ = 1;
			}
		}
		
		get
		{
			return healthnormal_;
		}
	}

	public float healthbonus
	{
		set
		{
			healthbonus_ = value;
			if (healthbonus_ < 0)
			{
				healthbonus_ = 0;
			}
			if (healthbonus_ > 1)
			{
				healthbonus_ = 1;
			}
		}
		
		get
		{
			return healthbonus_;
		}
	}

	// Use this for initialization
	void Start()
	{
        // Captures the inspector colour of the bar as the full-health colour before Update starts
        // overwriting it.
        normalcolor = normalbar.slicedSpriteBar.color;
        SetHealths();
        // Authored scales are read here, before SetNormalScaleEffect resets both sprites to one;
        // SetScaledScaleEffect restores them when the effect starts.
        effectbg1scale_ = effectbg1.scale;
        effectbg2scale_ = effectbg2.scale;
        SetNormalScaleEffect();
    }

    void SetNormalScaleEffect()
    {
        effectbg1.scale = Vector3.one;
        effectbg2.scale = Vector3.one;
        cornierMask.SetActive(true);
    }

    void SetScaledScaleEffect()
    {
        // Velocities are zeroed so each effect run starts its damping from rest.
        velovector[0] = Vector3.zero;
        velovector[1] = Vector3.zero;
        effectbg1.scale = effectbg1scale_;
        effectbg2.scale = effectbg2scale_;
        cornierMask.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        SetHealths();
        // The glow is toggled only when its state has to change.
        if (healthbonus > 0 && !glow.activeSelf)
        {
            glow.SetActive(true);
        }
        if (healthbonus == 0 && glow.activeSelf)
        {
            glow.SetActive(false);
        }
        // Bands of the normal part pick the colour; 0.6 falls in the middle band. Since
        // healthnormal is clamped at 0, the last band covers everything below 0.25.
        if (healthnormal >= 0.75f)
        {
            borderhealth.color = normalcolor;
            normalbar.slicedSpriteBar.color = normalcolor;
        } else
        if (healthnormal >= 0.5f && healthnormal < 0.75f)
        {
            borderhealth.color = middlecolor;
            normalbar.slicedSpriteBar.color = middlecolor;
        }
        else
        if (healthnormal >= 0.25f && healthnormal < 0.5f)
        {
            borderhealth.color = lowcolor;
            normalbar.slicedSpriteBar.color = lowcolor;
        }
        else
        if (healthnormal >= 0.0f && healthnormal < 0.25f)
        {
            borderhealth.color = diecolor; 
            normalbar.slicedSpriteBar.color = diecolor; 
        }

        // The booster colour is applied after the bands, so it wins over them.
        if (SAUser.booster_health)
        {
            borderhealth.color = Color.red;
            normalbar.slicedSpriteBar.color = Color.red;
        }

        // bonuseffect is a trigger that is consumed here; setting health to 2 fills both the
        // normal and bonus parts.
        if (bonuseffect)
        {
            bonuseffect = false;
            health = 2;
            SetScaledScaleEffect();
			bonuseffect_ = true;
        }

        if (bonuseffect_)
        {
			effectbg1.scale = Vector3.SmoothDamp(effectbg1.scale, hideeffectscale, ref velovector[0], animeffectspeed * Time.deltaTime);
			effectbg2.scale = Vector3.SmoothDamp(effectbg2.scale, hideeffectscale, ref velovector[1], animeffectspeed * Time.deltaTime);
            // The effect ends once the second sprite's height scale drops below one; both sprites
            // return to scale one and the mask is shown again.
            if (effectbg2.scale.y < 1)
            {
                SetNormalScaleEffect();
                bonuseffect_ = false;
            }
        }
    }

    void SetHealths()
    {
        // With health_ at 1.4 the bonus part is 0.4 and the normal part clamps to 1; at 0.8 the
        // bonus clamps to 0 and the normal part is 0.8.
        health_ = Mathf.SmoothDamp(health_, health, ref velo, animvaluespeed * Time.deltaTime);
        healthbonus = health_ - 1;
        healthnormal = health_;
        normalbar.Value = healthnormal;
        bonusbar.Value = healthbonus;
    }
}
