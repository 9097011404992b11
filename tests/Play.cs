// Test helpers: a game started through the host's own scene builder on a save file of the test's
// own, driven by the host's typed lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        static System.Diagnostics.Process server;

        /// <summary>The stub servers (python's http.server over stubs/servers), started once per run.</summary>
        static void StartServer()
        {
            if (server != null) return;
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            var root = Path.GetFullPath(Path.Combine(DataAssets.Folder, "..", "..", "stubs", "servers"));
            server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory {root}")
                { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (_, __) => { try { server.Kill(); } catch (InvalidOperationException) { } };
            var url = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable("WWW_HOST_MAP", $"adconfig.example={url}/adconfig;content-server.example={url}/content");
            using var client = new System.Net.Http.HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try { client.GetStringAsync(url + "/adconfig/ojipockledx/admin/video").Wait(); return; }
                catch (AggregateException) { System.Threading.Thread.Sleep(100); }
            }
        }

        /// <summary>A fresh save file; the given keys (int, float or string values) written into it.</summary>
        public static string Save(params (string key, object value)[] entries)
        {
            StartServer();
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
            // an old save: the boosts and locks it was made with have long passed
            var past = (Now - 100).ToString();
            var list = new List<(string, object)> { ("IS_FINISHED_TUTORIAL", 1), ("TIME_END_DOUBLE_COIN", past), ("TIME_END_DECO_LOCK", past),
                ("TIME_END_TICKET_LOCK", past), ("TIME_END_RELEASE_CONDITION_LOCK", past) };
            list.AddRange(more);
            return Save(list.ToArray());
        }

        /// <summary>Starts the game on the current save and runs its first frames (the title).</summary>
        public static Session Start()
        {
            UnityEngine.Random.InitState(7);                     // the same park every run
            var s = Session.Start();
            s.Frames(3);
            // the ad weights come from the stub server
            for (int i = 0; i < 500 && (Get<AdManager>().dictNativeAdRate.Count == 0 || Get<AdManager>().dictVideoAdRate.Count == 0 || Get<AdManager>().dictBannerAdRate.Count == 0); i++) { s.Frame(); System.Threading.Thread.Sleep(10); }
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

        public static List<GameObject> Pockles => Get<PockleManager>().pockleList;

        /// <summary>Taps a pockle until it is found (the sixth tap), walking closer when it is out of reach.</summary>
        public static bool Find(Session s, GameObject pockle)
        {
            for (int i = 0; i < 30 && pockle; i++) { s.Tap(pockle.GetComponent<PockleScript>().core); s.Wait(0.4f); }
            return !pockle;
        }

        /// <summary>Taps every heart, gold heart and ticket on the screen, and lets the counts catch up.</summary>
        public static void Collect(Session s)
        {
            s.Wait(0.6f);
            foreach (var h in UnityEngine.Object.FindObjectsOfType<HeartScript>())
                if (h && !h.isSwiped) s.Tap(h.gameObject);
            s.Wait(3);
        }

        /// <summary>Waits in real time: the game's own clock (DateTime.UtcNow) moves too.</summary>
        public static void WaitReal(Session s, float seconds)
        {
            s.RealTime = true;
            s.Wait(seconds);
            s.RealTime = false;
        }

        /// <summary>No script threw (the engine logs exceptions and goes on; a test should not).</summary>
        public static void NoExceptions()
        {
            var thrown = EngineLoop.errors.Where(e => e.StartsWith("System.") || e.Contains("Exception:")).ToArray();
            Assert.True(thrown.Length == 0, string.Join("\n\n", thrown));
        }

        /// <summary>Taps the message panel until the story closes.</summary>
        public static void Read(Session s)
        {
            for (int i = 0; i < 20 && Get<MessageManager>().messagePanel.activeSelf; i++) { s.Wait(0.6f); s.Execute("click MessagePanel"); }
            s.Wait(0.5f);
        }
    }
}
