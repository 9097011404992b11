/*
 * Two tests check WeatherManager. The first passes times in minutes after midnight and compares
 * the ambient and sky colours, the sun colour and the clock text with entries of weatherData, then
 * checks that the butterfly texture follows the time field. The second steps the weather index
 * with wraparound, checks which of snow and sun are active, and swaps two weatherData entries.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WeatherTests
    {
        [Fact]
        public void TheSkyAndTheClockFollowTheTimeOfDay()
        {
            Play.FinishedSave();
            var s = Play.Enter();
            var w = Play.Get<WeatherManager>();
            w.isAlwaysNoon = false;
            // 720 minutes is 12:00, which takes entry 2 and shows on the clock as "PM 00:00".
            w.ChangeWeaterBasedOnTime(false, 720);
            Assert.Equal(w.weatherData[2].ambientColor, RenderSettings.ambientSkyColor);             // noon
            Assert.Equal(w.weatherData[2].topSkyColor, w.skyMat.GetColor("_Color1"));
            Assert.Equal("PM 00:00", Play.Get<GameManager>().timeText.text);
            // 20 * 60 = 1200 minutes, that is 20:00, which uses entry 5.
            w.ChangeWeaterBasedOnTime(false, 20 * 60);
            Assert.Equal(w.weatherData[5].ambientColor, RenderSettings.ambientSkyColor);             // night
            Assert.Equal(w.weatherData[5].sunColor, w.sunLight.GetComponent<Light>().color);
            // 450 minutes is 7:30, and the expected colour is Lerp(entry 0, entry 1, 0.5).
            w.ChangeWeaterBasedOnTime(true, 450);                                                   // 07:30: halfway from dawn to morning
            Assert.Equal(Color.Lerp(w.weatherData[0].ambientColor, w.weatherData[1].ambientColor, 0.5f), RenderSettings.ambientSkyColor);
            // ChangeButterflyTex takes no argument and reads the time field, so the field is set
            // first.
            w.time = 20 * 60;
            w.ChangeButterflyTex();
            Assert.Equal("ButterflyTexNight", w.butterflyMat.GetTexture("_MainTex").name);
            w.time = 10 * 60;
            w.ChangeButterflyTex();
            Assert.Equal("ButterflyTex", w.butterflyMat.GetTexture("_MainTex").name);
        }

        [Fact]
        public void TheWeatherStepsWrapAndSnowShowsSnow()
        {
            Play.FinishedSave();
            var s = Play.Enter();
            var w = Play.Get<WeatherManager>();
            w.ChangeWeaterNumber(8);
            Assert.True(w.snow.activeSelf);
            Assert.False(w.sun.activeSelf);
            // From 8, one step gives 9 and the next wraps to 0, so 9 is the last index.
            w.ChangeWeater(1);
            w.ChangeWeater(1);                                                                      // past the last: back to 0
            Assert.Equal(0, w.skyNum);
            Assert.False(w.snow.activeSelf);
            // Stepping back from 0 wraps the other way, to index 9.
            w.ChangeWeater(-1);
            Assert.Equal(9, w.skyNum);
            // The entry is captured before the swap, and its name is then expected at index 1.
            var first = w.weatherData[0];
            w.ExchangeWeather(0, 1);
            Assert.Equal(first.name, w.weatherData[1].name);
        }
    }
}
