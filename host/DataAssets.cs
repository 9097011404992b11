// Loads the game's four data assets from src/Data/: one tab-separated file each, a header row of
// the asset's field names, then one row per entry (entry 0 being the dummy row the game skips).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class DataAssets
    {
        /// <summary>The folder of the data files (GAME_DATA_DIR, else src/Data found upward from here).</summary>
        public static string Folder
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "src", "Data");
                    if (Directory.Exists(candidate)) return candidate;
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "src", "Data");
            }
        }

        /// <summary>Reads name.tsv into a new ScriptableObject of type T: one string[] per column.</summary>
        public static T Load<T>(string name) where T : ScriptableObject
        {
            var lines = File.ReadAllLines(Path.Combine(Folder, name + ".tsv")).Where(l => l.Length > 0).ToArray();
            var header = lines[0].Split('\t');
            var rows = lines.Skip(1).Select(l => l.Split('\t')).ToArray();
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            for (int c = 0; c < header.Length; c++)
            {
                var field = typeof(T).GetField(header[c], BindingFlags.Instance | BindingFlags.Public);
                if (field == null) throw new InvalidDataException(name + ": no field " + header[c]);
                field.SetValue(asset, rows.Select(r => c < r.Length ? r[c] : "").ToArray());
            }
            return asset;
        }

        public static void LoadInto(MessageManager messages)
        {
            messages.pockleData = Load<PockleData>("PockleData");
            messages.decorationData = Load<DecorationData>("DecorationData");
            messages.levelData = Load<LevelData>("LevelData");
            messages.storyData = Load<StoryData>("StoryData");
        }
    }
}
