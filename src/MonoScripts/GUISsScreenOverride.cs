/*
 * In Awake, applies per-resolution overrides to the attached sliced sprite's size, borders and
 * local position, each gated by its own flag. Every option for which MobileScreens.GetConsent
 * returns true is applied in array order. When several match, later ones overwrite the fields they
 * allow and become optionForUse. notallowapply skips all of it.
 */
using UnityEngine;

public class GUISsScreenOverride : MonoBehaviour
{
	public bool notallowapply;
	
    private tk2dSlicedSprite sprite;

    public SsOption optionForUse;
    public SsOption[] overrides;

    // Use this for initialization
    void Awake()
    {
		if(notallowapply)
			return;
        sprite = GetComponent<tk2dSlicedSprite>();
        foreach (var ssOption in overrides)
        {
            if (MobileScreens.GetConsent( ssOption.resolution) )
            {
                SetCorrections( ssOption);
                optionForUse = ssOption;
            }
        }
    }

    private void SetCorrections(SsOption option)
    {
		if(notallowapply)
			return;
        if (option.allows.dimensions)
        {
            sprite.dimensions = option.dimensions;
        }
        if (option.allows.borders)
        {
            // Each border is value * 100 / 24 / 100, in effect divided by 24. For example, 48
            // becomes 2.
            sprite.SetBorder(option.borderLeft * 100 / 24 / 100, option.borderBottom * 100 / 24 / 100, option.borderRight * 100 / 24 / 100, option.borderTop * 100 / 24 / 100);
        }
        if (option.allows.localposition)
        {
            transform.localPosition = new Vector3(option.localposition.x, option.localposition.y, option.localposition.z);
        }
    }


    [System.Serializable]
    public class Allows
    {
        public bool dimensions;
        public bool borders;
        public bool localposition;
    }

    [System.Serializable]
    public class SsOption
    {
        /// <summary>
        /// The resolution checked by MobileScreens.GetConsent to decide whether this option
        /// applies.
        /// </summary>
        public MobileScreens.ScreenResolutionEnum resolution;
        public Allows allows;

        public Vector2 dimensions;
        public float borderLeft;
        public float borderRight;
        public float borderTop;
        public float borderBottom;

        public Vector3 localposition;
    }
}
