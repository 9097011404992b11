// Stand-in for UniAndroidPermission: no OS dialog. IsPermitted answers from a field (granted unless a
// test sets it false); a request is recorded and answered on the next frame of the player loop, as
// the OS dialog answers asynchronously: onAllow if granted, else onDeny.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidPermission { READ_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    /// <summary>What IsPermitted and a request answer (granted by default).</summary>
    public static bool granted = true;
    /// <summary>Every permission requested, in order.</summary>
    public static readonly List<AndroidPermission> requests = new List<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission) => granted;

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null)
    {
        requests.Add(permission);
        EngineLoop.Later(0, () => { if (granted) onAllow?.Invoke(); else onDeny?.Invoke(); });
    }
}
