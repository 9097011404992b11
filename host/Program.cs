// The start: does the engine's part and no more. Builds the scene "Main", runs the player loop in
// real time, and reads typed lines from standard input as the player's input:
//   call <Component> <Method> [arg]   click <object>   tap <object>   drag <dx> <dy>   slide <slider> <value>   pinch <delta>
//   key escape   wait <seconds>   pause   resume   print <Component>.<member>   quit
// Settings: PLAYERPREFS_PATH (the save file), WWW_HOST_MAP (hosts to the stub server).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            Console.WriteLine("prefs: " + PlayerPrefs.FilePath);
            var session = Session.Start(realTime: true);
            session.Frame();                                  // the engine runs the first frame before any input
            reader.Start();
            while (!session.Quit)
            {
                if (lines.TryTake(out var line))
                {
                    try
                    {
                        var output = session.Execute(line);
                        if (output != null) Console.WriteLine(output);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + (e is System.Reflection.TargetInvocationException t ? t.InnerException : e).Message);
                    }
                }
                else if (lines.IsCompleted) session.Close();
                else session.Frame();
            }
            Console.WriteLine("saved: " + PlayerPrefs.FilePath);
            return 0;
        }
    }
}
