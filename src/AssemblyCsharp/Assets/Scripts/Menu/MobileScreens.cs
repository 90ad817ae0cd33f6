/*
 * Lists screen resolutions as enum values, each name holding a width and height after a letter
 * prefix. GetConsent tells whether tk2dCamera's current TargetResolution exactly equals the pair a
 * value names. All 34 members have a case, so the default branch is reached only by integers cast
 * to the enum that match no member. The switch order differs from the declaration order, which
 * does not affect the result.
 */
using UnityEngine;

/// <summary>
/// Holds no state; callers use the static GetConsent.
/// </summary>
public class MobileScreens
{
    /// <summary>
    /// Member values are implicit, 0 to 33 in declaration order. Inserting or reordering members
    /// shifts the numbers of later members, which matters wherever the enum is stored as an
    /// integer.
    /// </summary>
    public enum ScreenResolutionEnum
    {
        a320_240,
        a400_240,
        ai480_320,
        a800_400,
        a800_480,
        a854_480,
        a960_540,
        a1024_600,
        i960_640,
        i1136_640,
        a1280_720,
        i1024_768,
        a1280_768,
        a1280_800,
        a1920_1080,
        a1920_1200,
        i2048_1536,
        a2560_1600,
        /// <summary>
        /// The members from here on take values 18 and up; for example, a800_444 is 18.
        /// </summary>
        a800_444,
        a897_540,
        a1024_552,
        a1024_564,
        a1024_720,
        a1196_720,
        a1280_736,
        a1280_752,
        a1196_768,
        a1794_1080,
        a1803_1080,
        a1836_1080,
        a1887_1080,
        a1920_1104,
        a1920_1128,
        a2560_1504
    }
    /// <summary>
    /// Reads the target resolution on every call, so tk2dCamera.Instance must exist when this is
    /// called.
    /// </summary>
    public static bool GetConsent(ScreenResolutionEnum resolution)
    {
        // Both axes must match exactly as floats. A portrait target such as 720 by 1280 matches no
        // member.
        Vector2 targetResolution = tk2dCamera.Instance.TargetResolution;
        switch (resolution)
        {
            case ScreenResolutionEnum.a320_240:
                {
                    bool result = false;
                    // The result is true only for the exact pair; for example, a target of 320 by
                    // 240 returns true here and false for a400_240.
                    if (targetResolution.x == 320f && targetResolution.y == 240f)
                    {
                        result = true;
                    }
                    return result;
                }
            case ScreenResolutionEnum.a400_240:
                {
                    bool result2 = false;
                    if (targetResolution.x == 400f && targetResolution.y == 240f)
                    {
                        result2 = true;
                    }
                    return result2;
                }
            case ScreenResolutionEnum.ai480_320:
                {
                    bool result3 = false;
                    // Width 480 and height 320; a target of 320 by 480 does not match.
                    if (targetResolution.x == 480f && targetResolution.y == 320f)
                    {
                        result3 = true;
                    }
                    return result3;
                }
            case ScreenResolutionEnum.a800_400:
                {
                    bool result4 = false;
                    if (targetResolution.x == 800f && targetResolution.y == 400f)
                    {
                        result4 = true;
                    }
                    return result4;
                }
            case ScreenResolutionEnum.a800_480:
                {
                    bool result5 = false;
                    if (targetResolution.x == 800f && targetResolution.y == 480f)
                    {
                        result5 = true;
                    }
                    return result5;
                }
            case ScreenResolutionEnum.a800_444:
                {
                    // A target of 800 by 480 fails here, since the height is 444, but passes under
                    // a800_480.
                    bool result6 = false;
                    if (targetResolution.x == 800f && targetResolution.y == 444f)
                    {
                        result6 = true;
                    }
                    return result6;
                }
            case ScreenResolutionEnum.a854_480:
                {
                    bool result7 = false;
                    if (targetResolution.x == 854f && targetResolution.y == 480f)
                    {
                        result7 = true;
                    }
                    return result7;
                }
            case ScreenResolutionEnum.a960_540:
                {
                    bool result8 = false;
                    if (targetResolution.x == 960f && targetResolution.y == 540f)
                    {
                        result8 = true;
                    }
                    return result8;
                }
            case ScreenResolutionEnum.a897_540:
                {
                    // Widths 897 and 960 share height 540, so a target of 960 by 540 matches only
                    // a960_540.
                    bool result9 = false;
                    if (targetResolution.x == 897f && targetResolution.y == 540f)
                    {
                        result9 = true;
                    }
                    return result9;
                }
            case ScreenResolutionEnum.a1024_552:
                {
                    bool result10 = false;
                    // Three cases share width 1024 with different heights (552, 564 and 600). A
                    // target of 1024 by 600 returns false for a1024_552 and a1024_564.
                    if (targetResolution.x == 1024f && targetResolution.y == 552f)
                    {
                        result10 = true;
                    }
                    return result10;
                }
            case ScreenResolutionEnum.a1024_564:
                {
                    bool result11 = false;
                    if (targetResolution.x == 1024f && targetResolution.y == 564f)
                    {
                        result11 = true;
                    }
                    return result11;
                }
            case ScreenResolutionEnum.a1024_600:
                {
                    bool result12 = false;
                    if (targetResolution.x == 1024f && targetResolution.y == 600f)
                    {
                        result12 = true;
                    }
                    return result12;
                }
            case ScreenResolutionEnum.i960_640:
                {
                    bool result13 = false;
                    if (targetResolution.x == 960f && targetResolution.y == 640f)
                    {
                        result13 = true;
                    }
                    return result13;
                }
            case ScreenResolutionEnum.i1136_640:
                {
                    bool result14 = false;
                    if (targetResolution.x == 1136f && targetResolution.y == 640f)
                    {
                        result14 = true;
                    }
                    return result14;
                }
            case ScreenResolutionEnum.a1280_720:
                {
                    bool result15 = false;
                    // A target of 1280 by 720 returns true here, while a1280_736, a1280_752,
                    // a1280_768 and a1280_800 all return false for it.
                    if (targetResolution.x == 1280f && targetResolution.y == 720f)
                    {
                        result15 = true;
                    }
                    return result15;
                }
            case ScreenResolutionEnum.a1024_720:
                {
                    bool result16 = false;
                    // Width 1024 with height 720; it does not match 1280 by 720 even though the
                    // height is the same.
                    if (targetResolution.x == 1024f && targetResolution.y == 720f)
                    {
                        result16 = true;
                    }
                    return result16;
                }
            case ScreenResolutionEnum.a1196_720:
                {
                    bool result17 = false;
                    if (targetResolution.x == 1196f && targetResolution.y == 720f)
                    {
                        result17 = true;
                    }
                    return result17;
                }
            case ScreenResolutionEnum.a1280_736:
                {
                    bool result18 = false;
                    if (targetResolution.x == 1280f && targetResolution.y == 736f)
                    {
                        result18 = true;
                    }
                    return result18;
                }
            case ScreenResolutionEnum.a1280_752:
                {
                    bool result19 = false;
                    if (targetResolution.x == 1280f && targetResolution.y == 752f)
                    {
                        result19 = true;
                    }
                    return result19;
                }
            case ScreenResolutionEnum.i1024_768:
                {
                    bool result20 = false;
                    // 1024 by 768 matches i1024_768 only; a1280_768 and a1196_768 share the height
                    // but not the width.
                    if (targetResolution.x == 1024f && targetResolution.y == 768f)
                    {
                        result20 = true;
                    }
                    return result20;
                }
            case ScreenResolutionEnum.a1280_768:
                {
                    bool result21 = false;
                    if (targetResolution.x == 1280f && targetResolution.y == 768f)
                    {
                        result21 = true;
                    }
                    return result21;
                }
            case ScreenResolutionEnum.a1196_768:
                {
                    bool result22 = false;
                    if (targetResolution.x == 1196f && targetResolution.y == 768f)
                    {
                        result22 = true;
                    }
                    return result22;
                }
            case ScreenResolutionEnum.a1280_800:
                {
                    bool result23 = false;
                    if (targetResolution.x == 1280f && targetResolution.y == 800f)
                    {
                        result23 = true;
                    }
                    return result23;
                }
            case ScreenResolutionEnum.a1920_1080:
                {
                    bool result24 = false;
                    // Of the six height-1080 cases, only the width decides which one matches; 1920
                    // by 1080 matches only this one.
                    if (targetResolution.x == 1920f && targetResolution.y == 1080f)
                    {
                        result24 = true;
                    }
                    return result24;
                }
            case ScreenResolutionEnum.a1794_1080:
                {
                    bool result25 = false;
                    if (targetResolution.x == 1794f && targetResolution.y == 1080f)
                    {
                        result25 = true;
                    }
                    return result25;
                }
            case ScreenResolutionEnum.a1803_1080:
                {
                    bool result26 = false;
                    if (targetResolution.x == 1803f && targetResolution.y == 1080f)
                    {
                        result26 = true;
                    }
                    return result26;
                }
            case ScreenResolutionEnum.a1836_1080:
                {
                    bool result27 = false;
                    if (targetResolution.x == 1836f && targetResolution.y == 1080f)
                    {
                        result27 = true;
                    }
                    return result27;
                }
            case ScreenResolutionEnum.a1887_1080:
                {
                    bool result28 = false;
                    if (targetResolution.x == 1887f && targetResolution.y == 1080f)
                    {
                        result28 = true;
                    }
                    return result28;
                }
            case ScreenResolutionEnum.a1920_1104:
                {
                    bool result29 = false;
                    // 1920 by 1104 and 1920 by 1128 are separate from 1920 by 1080 and 1920 by
                    // 1200; no tolerance is applied.
                    if (targetResolution.x == 1920f && targetResolution.y == 1104f)
                    {
                        result29 = true;
                    }
                    return result29;
                }
            case ScreenResolutionEnum.a1920_1128:
                {
                    bool result30 = false;
                    if (targetResolution.x == 1920f && targetResolution.y == 1128f)
                    {
                        result30 = true;
                    }
                    return result30;
                }
            case ScreenResolutionEnum.a1920_1200:
                {
                    bool result31 = false;
                    if (targetResolution.x == 1920f && targetResolution.y == 1200f)
                    {
                        result31 = true;
                    }
                    return result31;
                }
            case ScreenResolutionEnum.i2048_1536:
                {
                    bool result32 = false;
                    // 2048 by 1536 matches only here; no other member has either value.
                    if (targetResolution.x == 2048f && targetResolution.y == 1536f)
                    {
                        result32 = true;
                    }
                    return result32;
                }
            case ScreenResolutionEnum.a2560_1504:
                {
                    bool result33 = false;
                    // 2560 by 1504 and 2560 by 1600 differ only in height, so each matches only
                    // its own exact pair.
                    if (targetResolution.x == 2560f && targetResolution.y == 1504f)
                    {
                        result33 = true;
                    }
                    return result33;
                }
            case ScreenResolutionEnum.a2560_1600:
                {
                    bool result34 = false;
                    if (targetResolution.x == 2560f && targetResolution.y == 1600f)
                    {
                        result34 = true;
                    }
                    return result34;
                }
            default:
                // Reached only for values outside the declared members.
                return false;
        }
    }
}
