/*
 * Wraps achievement and player calls behind an iOS check. Off iOS each public method returns a
 * fixed answer: started and authenticated are true, GetResult gives 1, and the player id is an
 * empty string. On iOS it calls the matching _GK method, which as written here returns a constant
 * or does nothing.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class GameKitPlugin
{
    /// <summary>
    /// Only guards Start against running _GKStart twice.
    /// </summary>
    private static bool is_started = false;

    public static void _GKStart()
    {
    }

    public static void _GKResetAchievements()
    {
    }

    public static void _GKReportAchievements(IntPtr id)
    {
    }

    public static int _GKGetResult()
    {
        return 1;
    }

    public static int _GKIsStarted()
    {
        return 1;
    }

    public static IntPtr _GKGetPlayerID()
    {
        return IntPtr.Zero;
    }

    public static int _GKIsAuthenticated()
    {
        return 0;
    }

    public static bool IsIOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static void Start()
    {
        if (!IsIOS())
        {
            return;
        }
        if (is_started)
        {
            return;
        }
        GameKitPlugin._GKStart();
        is_started = true;
    }

    public static void ResetAchievements()
    {
        if (!IsIOS())
        {
            return;
        }
        GameKitPlugin._GKResetAchievements();
    }

    public static void ReportAchievements(string names)
    {
        if (!IsIOS())
        {
            return;
        }
        // Copies the names to unmanaged ANSI memory and frees it right after the call, so the
        // callee must not keep the pointer.
        IntPtr intPtr = Marshal.StringToHGlobalAnsi(names);
        GameKitPlugin._GKReportAchievements(intPtr);
        Marshal.FreeHGlobal(intPtr);
    }

    public static int GetResult()
    {
        if (!IsIOS())
        {
            return 1;
        }
        return GameKitPlugin._GKGetResult();
    }

    public static bool IsStarted()
    {
        if (!IsIOS())
        {
            return true;
        }
        return GameKitPlugin._GKIsStarted() != 0;
    }

    public static bool IsAuthenticated()
    {
        if (!IsIOS())
        {
            return true;
        }
        return GameKitPlugin._GKIsAuthenticated() != 0;
    }

    public static string GetPlayerID()
    {
        if (!IsIOS())
        {
            return string.Empty;
        }
        // PtrToStringAnsi returns null for a zero pointer, so with _GKGetPlayerID as written this
        // returns null on iOS, unlike the empty string returned elsewhere.
        return Marshal.PtrToStringAnsi(GameKitPlugin._GKGetPlayerID());
    }
}
