// Test helpers: a game started through the host's own scene builder on a save file of the test's
// own, driven by the host's typed lines.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        /// <summary>A fresh save file; the given keys (int, float or string values) written into it.</summary>
        public static string Save(params (string key, object value)[] entries)
        {
            var path = Path.Combine(Path.GetTempPath(), "parkgame-tests", Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", path);
            PlayerPrefs.Load();
            foreach (var (key, value) in entries)
            {
                if (value is int i) PlayerPrefs.SetInt(key, i);
                else if (value is float f) PlayerPrefs.SetFloat(key, f);
                else PlayerPrefs.SetString(key, value.ToString());
            }
            PlayerPrefs.Save();
            return path;
        }

        /// <summary>Seconds since 0001-01-01 UTC, the game's clock.</summary>
        public static long Now => DateTime.UtcNow.Ticks / 10000000;

        /// <summary>A save whose tutorial is finished (the state every job but the tutorial starts from).</summary>
        public static string FinishedSave(params (string key, object value)[] more)
        {
            var list = new List<(string, object)> { ("IS_FINISHED_TUTORIAL", 1) };
            list.AddRange(more);
            return Save(list.ToArray());
        }

        /// <summary>Starts the game on the current save and runs its first frames (the title).</summary>
        public static Session Start()
        {
            var s = Session.Start();
            s.Frames(3);
            return s;
        }

        /// <summary>Starts and taps the title, then lets the initial load run.</summary>
        public static Session Enter()
        {
            var s = Start();
            s.Execute("call GameManager OpenTitle false");
            s.Wait(1.5f);
            return s;
        }

        public static T Get<T>() where T : Component => (T)Session.Component(typeof(T).Name);
    }
}
