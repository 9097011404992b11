/*
 * Drives DebugManager and LevelDisignChecker through session call commands and checks what they
 * change. The first test covers the saved level and hearts, found counts, heart pickup, a
 * decoration ride, the FOV slider, reload and data deletion. The second is a weather-data round
 * trip between the weather list and a slash-separated line. The last covers the checker's
 * simulated finds, level-ups and purchase check. Results are read from PlayerPrefs and from
 * manager fields together, so each check shows the two agree.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DebugToolTests
    {
        /// <summary>
        /// A time 600 seconds past Play.Now, used as the pockle time in each test here.
        /// </summary>
        static string Future => (Play.Now + 600).ToString();

        [Fact]
        public void TheDebugButtonsDoTheirWork()
        {
            Play.FinishedSave(("LEVEL", 3), ("HEART", 10), ("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            var game = Play.Get<GameManager>();
            s.Execute("call DebugManager LevelUp");
            // LevelUp from 3 must raise both the saved LEVEL and GameManager.level to 4.
            Assert.Equal((4, 4), (PlayerPrefs.GetInt("LEVEL"), game.level));
            s.Execute("call DebugManager AddPoint 100");
            Assert.Equal((110, 110), (PlayerPrefs.GetInt("HEART"), game.heart));
            s.Execute("call DebugManager FindAllPockle");
            // Each key of dictPockleNum must have a found count of 1.
            Assert.All(Play.Get<PockleManager>().dictPockleNum.Keys, k => Assert.Equal(1, PlayerPrefsEx.GetDictionary("DICT_FOUND_COUNT")[k]));
            // Three hearts get 0.6 seconds to appear before GetAllHeart; the rise from 110 to 140
            // means the three together are worth 30.
            Play.Get<TouchManager>().CreateHeart(3);
            s.Wait(0.6f);
            s.Execute("call DebugManager GetAllHeart");
            s.Wait(2);
            Assert.Equal(140, game.heart);
            Play.Get<DebugManager>().decoNum = 3;                                  // balloonred: its ride starts
            s.Execute("call DebugManager TestDocerationPos");
            // Single fails unless exactly one child of decorationBox is named balloonred; two
            // seconds later it must be above y = 0.5.
            var balloon = Play.Get<DecorationManager>().decorationBox.transform.Cast<Transform>().Single(t => t.name == "balloonred");
            s.Wait(2);
            Assert.True(balloon.position.y > 0.5f);
            Play.Get<DebugManager>().decoNum = 18;                                 // blanco
            s.Execute("call DebugManager TestDocerationPos");
            var slider = Session("FovSlider").GetComponent<Slider>();
            // Setting the slider must update the camera's field of view and the currentText label
            // at once, with no frame between.
            slider.value = 45;
            Assert.Equal(45, Camera.main.fieldOfView);
            Assert.Equal("45", slider.transform.Find("currentText").GetComponent<Text>().text);
            // Contentbox holds one entry per child of parkModel.
            Assert.Equal(Play.Get<DebugManager>().parkModel.transform.childCount, Play.Get<DebugManager>().Contentbox.transform.childCount);
            Play.NoExceptions();

            s.Execute("call DebugManager Reload");
            s.Wait(1);
            Assert.Equal(4, Play.Get<GameManager>().level);                        // the scene again, the save kept
            Assert.True(Play.Get<GameManager>().canvasTitle.activeSelf);
            // After Reload, just one DataManager may exist.
            Assert.Single(Object.FindObjectsOfType<DataManager>());
            s.Execute("call DebugManager DeleteAllData");
            Assert.True(s.Quit);
            // The store is reloaded before checking, so the missing LEVEL reflects what
            // DeleteAllData wrote.
            PlayerPrefs.Load();
            Assert.False(PlayerPrefs.HasKey("LEVEL"));
        }

        static GameObject Session(string name) => Host.Session.Find(name);

        [Fact]
        public void WeatherDataWrittenAsALineReadsBackTheSame()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            var debug = Play.Get<DebugManager>();
            s.Execute("call DebugManager ImportWeatherData");
            var line = debug.weatherDataString;
            // ImportWeatherData writes the weather list as one line of 10 slash-separated records,
            // each beginning with its name and a hex RGBA colour.
            Assert.Equal(10, line.Split('/').Length);
            Assert.StartsWith("EarlyMorning,A8B8D8FF,", line);
            // ExportWeatherData parses the line into debugWeatherData, which must match
            // weatherData by name and ocean colour in order, and then empties weatherDataString.
            s.Execute("call DebugManager ExportWeatherData");
            Assert.Equal(Play.Get<WeatherManager>().weatherData.Select(w => w.name + ColorUtility.ToHtmlStringRGBA(w.oceanColor)),
                debug.debugWeatherData.Select(w => w.name + ColorUtility.ToHtmlStringRGBA(w.oceanColor)));
            Assert.Equal("", debug.weatherDataString);
            s.Execute("call DebugManager ExportWeatherData");                       // nothing to read: emptied
            Assert.Empty(debug.debugWeatherData);
        }

        [Fact]
        public void TheLevelDesignCheckerSimulatesFindsLevelsAndPurchases()
        {
            Play.FinishedSave(("TIME_FULL_POCKLE", Future));
            var s = Play.Enter();
            // Init and InitPockleInfo must run before any find.
            s.Execute("call LevelDisignChecker Init");
            s.Execute("call LevelDisignChecker InitPockleInfo");
            var checker = Play.Get<LevelDisignChecker>();
            Assert.Equal("はらまきぽっくる", checker.pockleInfo[1].name);
            checker.FindPockle();                                                     // the first find: Haramaki in the given cardboard
            Assert.Equal((1, 30), (checker.pockleInfo[1].find, checker.heart));
            Assert.Equal((2, 0, 100, "2,"), (checker.level, checker.levelPoint, checker.goldHeart, checker.levelupString));   // 30 reaches level 1's 30: level 2, 100 gold
            s.Execute("call LevelDisignChecker FindPockle100");
            // Each entry in these record strings ends with a comma, so counting commas gives 101
            // entries: the first find plus FindPockle100.
            Assert.Equal(101, checker.findPockleString.Split(',').Length - 1);
            Assert.Equal(101, checker.levelupString.Split(',').Length - 1);
            Assert.Equal(101, checker.rankUpString.Split(',').Length - 1);
            Assert.Equal(101, checker.pockleInfo.Sum(p => p.find));
            var levels = checker.levelupString.Split(',').Where(x => x != "").Select(int.Parse).ToArray();
            // Recorded levels run 2, 3, 4 and on without gaps, and their count is the current
            // level minus 1.
            Assert.Equal(Enumerable.Range(2, levels.Length), levels);                // one level at a time
            Assert.Equal(checker.level - 1, levels.Length);
            // levelUpPoint is indexed by the current level and holds strings, hence int.Parse.
            Assert.True(checker.levelPoint < int.Parse(Play.Get<MessageManager>().levelData.levelUpPoint[checker.level]));   // what is left is short of the next level
            (checker.heart, checker.dictHasValue["bench"], checker.dictHasValue["cardboard"]) = (300, 1, 1);
            // The tuple sets hearts and owned counts in one step; each "name:count" entry gives
            // the count wanted after buying.
            Assert.True(checker.CheckCanPurchaseObjs(new[] { "bench:2", "cardboard:2" }));   // one more of each: 200 + 100
        }
    }
}
