/*
 * Keeps one process-wide stamina value held within the range 0 to maxValue.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public static class Stamina
{
    public const int DEFAULT_BATTLE_COST = 3;

    public static int maxValue = 10;
    public static int lastusingtime = 0;
    public static int facebooktime = 0;

    private static float value_ = 0;
    public static float Value
    {
        get { return value_; } 
        // Clamps on write: with maxValue 10, setting 12.5 stores 10 and setting -1 stores 0.
        // Lowering maxValue later does not clamp the stored value again.
        set
        {
            if (value >= 0)
            {
                if (value <= maxValue)
                {
                    value_ = value;
                }
                else
                {
                    value_ = maxValue;
                }
            }
            else
            {
                value_ = 0;
            }
        }
    }
}
