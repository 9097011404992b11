/*
 * Checks that PlayerPrefsEx dictionary and int-array values survive a save and reload of a fresh
 * prefs file.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        [Fact]
        public void DictionaryAndIntArrayRoundTripThroughThePrefsFile()
        {
            // A fresh, empty save file that PLAYERPREFS_PATH points to.
            Play.Save();
            PlayerPrefsEx.SetDictionary("DICT", new Dictionary<string, int> { { "David", 3 }, { "King", 1 } });
            PlayerPrefsEx.SetIntArray("ARRAY", new[] { 0, 5, 7 });
            PlayerPrefs.Save();
            // Reloads from disk, so the reads below come from the file.
            PlayerPrefs.Load();
            Assert.Equal(new Dictionary<string, int> { { "David", 3 }, { "King", 1 } }, PlayerPrefsEx.GetDictionary("DICT"));
            Assert.Equal(new[] { 0, 5, 7 }, PlayerPrefsEx.GetIntArray("ARRAY"));
        }
    }
}
