// Stand-in for UniLocalNotification: local notifications are not shown; the calls are recorded, and
// the permission answer comes from a field that a test may set.
using System.Collections.Generic;

public static class UniLocalNotification
{
    public class Notification
    {
        public int delaySeconds;
        public string message, title;
        public override string ToString() => title + ": " + message + " in " + delaySeconds + "s";
    }

    /// <summary>What IsLocalNotificationPermitted answers (permitted unless a test sets it false).</summary>
    public static bool permitted = true;
    /// <summary>How many times Initialize was called (the OS permission dialog).</summary>
    public static int initializeCount;
    /// <summary>Every notification registered, in order; never cleared by CancelAll.</summary>
    public static readonly List<Notification> registered = new List<Notification>();
    /// <summary>The notifications still scheduled: Register adds, CancelAll clears.</summary>
    public static readonly List<Notification> pending = new List<Notification>();
    /// <summary>How many times CancelAll was called.</summary>
    public static int cancelAllCount;
    /// <summary>How many times the app's settings page was requested.</summary>
    public static int openAppSettingCount;

    public static void Initialize() => initializeCount++;

    public static void Register(int delaySeconds, string message, string title)
    {
        var n = new Notification { delaySeconds = delaySeconds, message = message, title = title };
        registered.Add(n);
        pending.Add(n);
    }

    public static void CancelAll() { cancelAllCount++; pending.Clear(); }
    public static bool IsLocalNotificationPermitted() => permitted;
    public static void OpenAppSetting() => openAppSettingCount++;
}
