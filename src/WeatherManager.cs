/*
 * Drives the scene's look from a time of day or a chosen preset. ChangeWeater steps through the
 * weatherData presets one at a time. ChangeWeaterBasedOnTime maps a minute-of-day onto two presets
 * and a blend rate, then sets colors, sun angle, stars and lamp emission on the shared materials.
 * GetCurrentTime reads the clock, applies a 12-hour shift when the skip count is odd, and stores
 * the result in time. SkipTime raises that count and starts a five-second coroutine that runs time
 * forward 12 hours, redrawing each frame, then refills pockles and restarts the full-pockle timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Sirenix.OdinInspector;
using System;

public class WeatherManager : SingletonMonoBehaviour<WeatherManager>
{

	/// <summary>
	/// When set, ChangeWeaterBasedOnTime treats every time as 12:00 for colors and lights, while
	/// the clock text still shows the real time.
	/// </summary>
	public bool isAlwaysNoon = false;
	public bool isEditableWeather = false;
	[EnableIf("isEditableWeather")]public WeatherData[] weatherData;

	// Weather Code
	const int EARLY_MORNING = 0;
	/// <summary>
	/// Each code is an index into weatherData, so the array must hold at least ten presets in this
	/// order.
	/// </summary>
	const int MORNING = 1;
	const int NOON = 2;
	const int EVENING = 3;
	const int SUNSET = 4;
	const int NIGHT = 5;
	const int MIDNIGHT = 6;
	const int DEEPNIGHT = 7;
	const int SNOW = 8;
	const int SNOW_NIGHT = 9;

	/// <summary>
	/// Minutes since midnight, 0 to 1439, e.g. 14:30 is 870.
	/// </summary>
	[ReadOnly]public int time = 0;
	[ReadOnly]public int minute = 0;
	[ReadOnly]public int second = 0;

	public Material butterflyMat;

	/// <summary>
	/// Index of the preset ChangeWeater last applied.
	/// </summary>
	public int skyNum = 0;

	public GameObject sunLight;
	public GameObject nightLight;

	public GameObject cloud;
	public GameObject star;
	public GameObject sun;
	public GameObject snow;

	public Material skyMat;
	public Material oceanMat;
	public Material backgroundMat;
	public Material plantMat;
	public Material grassGroundMat;

	public Material[] mivanixLightMat;
	public Material[] standardLightMat;
	public Material shopLightMat;
	public Material streetLightMat;
	public Material starMat;

	/// <summary>
	/// Selects preset _value directly: skyNum is set one below and then stepped by one, so the wrap
	/// rules in ChangeWeater also apply, and _value equal to the array length wraps to 0.
	/// </summary>
	public void ChangeWeaterNumber(int _value)
	{
		skyNum = _value - 1;
		ChangeWeater(1);
	}

	/// <summary>
	/// Steps skyNum by _value and applies that preset in full. Any value past the end lands on 0,
	/// and any value below 0 lands on the last preset, whatever the size of the step.
	/// </summary>
	public void ChangeWeater(int _value)
	{
		skyNum += _value;

		if(skyNum >= weatherData.Length)
		{
			skyNum = 0;
		}
		else if(skyNum < 0)
		{
			skyNum = weatherData.Length -1;
		}

		bool isSnow = skyNum == SNOW || skyNum == SNOW_NIGHT;
		snow.SetActive(isSnow);
		sun.SetActive(!isSnow);
		cloud.SetActive(!isSnow);
		SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_noon);

		// weather
		RenderSettings.ambientSkyColor = weatherData[skyNum].ambientColor;
		sunLight.GetComponent<Light>().color = weatherData[skyNum].sunColor;
		skyMat.SetColor("_Color1", weatherData[skyNum].topSkyColor);
		skyMat.SetColor("_Color2", weatherData[skyNum].horizonSkyColor);
		skyMat.SetColor("_Color3", weatherData[skyNum].bottomSkyColor);
		oceanMat.SetColor("_Color", weatherData[skyNum].oceanColor);
		backgroundMat.SetColor("_Color", weatherData[skyNum].buildingColor);
		plantMat.SetColor("_FresnelColor", weatherData[skyNum].plantFresnelColor);
		grassGroundMat.SetColor("_FresnelColor", weatherData[skyNum].plantFresnelColor);
		cloud.GetComponent<Renderer>().sharedMaterial.SetColor("_EmisColor", weatherData[skyNum].cloudColor);

		// Stars are hidden in snow even at night, but lights turn on for any night or snow preset.
		bool isNight = skyNum == NIGHT || skyNum == MIDNIGHT || skyNum == SNOW_NIGHT || skyNum == DEEPNIGHT;
		star.GetComponent<MeshRenderer>().enabled = isNight && !isSnow;
		// Lamp materials turn on for night and snow presets alike. The shop lamp is the exception
		// and follows isNight only.
		if(isNight || isSnow)
		{
			sunLight.SetActive(false);
			nightLight.SetActive(true);
			backgroundMat.SetFloat("_enableEmission", 1f);
			backgroundMat.mainTextureOffset = new Vector2(0, -0.35f);
		}
		else
		{
			sunLight.SetActive(true);
			sunLight.GetComponent<Light>().color = weatherData[skyNum].sunColor;
			nightLight.SetActive(false);
			sunLight.GetComponent<Light>().cookie = null;
			backgroundMat.SetFloat("_enableEmission", 0f);
			backgroundMat.mainTextureOffset = new Vector2(0, 0);
		}

		if(isNight || isSnow)
		{
			backgroundMat.SetFloat("_enableEmission", 1f);
			backgroundMat.mainTextureOffset = new Vector2(0, -0.35f);
		}
		else
		{
			backgroundMat.SetFloat("_enableEmission", 0f);
			backgroundMat.mainTextureOffset = new Vector2(0, 0);
		}

		for(int i = 0; i < standardLightMat.Length; i++)
		{
			if(isNight || isSnow)
			{
				standardLightMat[i].EnableKeyword("_EMISSION");
			}
			else
			{
				standardLightMat[i].DisableKeyword("_EMISSION");
			}
		}
		for(int i = 0; i < mivanixLightMat.Length; i++)
		{
			if(isNight || isSnow)
			{
				mivanixLightMat[i].SetFloat("_enableEmission", 1f);
			}
			else
			{
				mivanixLightMat[i].SetFloat("_enableEmission", 0f);
			}
		}
		if(isNight)
		{
			shopLightMat.EnableKeyword("_EMISSION");
			shopLightMat.SetColor("_EmissionColor", new Color(1f, 1f, 1f));
		}
		else
		{
			shopLightMat.DisableKeyword("_EMISSION");
			shopLightMat.SetColor("_EmissionColor", new Color(0f, 0f, 0f));
		}
	}

	public void GetCurrentTime()
	{
		// Example: 14:30 gives 870. With an odd skip count this becomes (870 + 720) % 1440 = 150,
		// which is 02:30.
		time = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
		if(PlayerPrefs.GetInt(DataManager.SKIP_COUNT) % 2 != 0)
		{
			time = (time + (60*12)) % 1440;
		}
		second = DateTime.Now.Second;
		if(minute != DateTime.Now.Minute)
			minute = DateTime.Now.Minute; 
		// Until the tutorial has been finished, the clock is held at noon.
		if(!PlayerPrefs.HasKey(DataManager.IS_FINISHED_TUTORIAL))
		{
			time = (60 * 12);
		}
		UpdateClock(time);
	}

	public void UpdateClock(int _time)
	{
		// The hour is taken mod 12, so 870 shows as "PM 02:30" and 720 shows as "PM 00:00".
		string amPm = _time < 720 ? "AM " : "PM ";
		GameManager.Instance.timeText.text = amPm + ( (_time / 60) % 12).ToString("00") + ":" + (_time % 60).ToString("00");
	}

	/// <summary>
	/// With _isGradient, each time band blends two presets, e.g. 10:00 (600) lies in 9–11, giving
	/// rate (600-540)/120 = 0.5 between MORNING and NOON. Without it, weather_2 and the rate are 0,
	/// so Lerp returns weather_1 unchanged. Hour returns a float, so these divisions keep their
	/// fraction.
	/// </summary>
	public void ChangeWeaterBasedOnTime(bool _isGradient, int _time)
	{
		UpdateClock(_time);
		if(isAlwaysNoon)
			_time = 60 * 12;
		float weatherRate = 0;
		float lightRate = 0;
		int weather_1 = MIDNIGHT;
		int weather_2 = MIDNIGHT;
		if(_isGradient)
		{

			if( _time < Hour(3) )
			{
				weatherRate = _time / Hour(3);

				lightRate = 0;
				weather_1 = MIDNIGHT;
				weather_2 = DEEPNIGHT;
			}
			else if( _time < Hour(6) )
			{
				weatherRate = (_time - Hour(3)) / (Hour(6) - Hour(3));

				lightRate = weatherRate;
				weather_1 = DEEPNIGHT;
				weather_2 = EARLY_MORNING;
			}
			else if( _time < Hour(9) )
			{
				weatherRate = (_time - Hour(6)) / (Hour(9) - Hour(6));

				lightRate = weatherRate;
				weather_1 = EARLY_MORNING;
				weather_2 = MORNING;
			}
			else if( _time < Hour(11) )
			{
				weatherRate = (_time - Hour(9)) / (Hour(11) - Hour(9));

				lightRate = weatherRate;
				weather_1 = MORNING;
				weather_2 = NOON;
			}
			else if( _time < Hour(15) )
			{
				weatherRate = (_time - Hour(11)) / (Hour(15) - Hour(11));

				lightRate = weatherRate;
				weather_1 = NOON;
				weather_2 = NOON;
			}
			else if( _time < Hour(17) )
			{
				weatherRate = (_time - Hour(15)) / (Hour(17) - Hour(15));

				lightRate = weatherRate;
				weather_1 = NOON;
				weather_2 = EVENING;
			}
			else if( _time < Hour(18) )
			{
				weatherRate = (_time - Hour(17)) / (Hour(18) - Hour(17));

				lightRate = weatherRate;
				weather_1 = EVENING;
				weather_2 = SUNSET;
			}
			else if( _time < Hour(19) )
			{
				weatherRate = (_time - Hour(18)) / (Hour(19) - Hour(18));

				// From 18:00 to 19:00 the buildings already take the NIGHT color while the sky is
				// still moving from SUNSET.
				lightRate = 1;
				weather_1 = SUNSET;
				weather_2 = NIGHT;
			}
			else
			{
				weatherRate = (_time - Hour(19)) / (Hour(24) - Hour(19));

				lightRate = weatherRate;
				weather_1 = NIGHT;
				weather_2 = MIDNIGHT;
			}
		}
		else
		{
			weatherRate = 0;
			weather_2 = 0;
			if(_time < Hour(3))
			{
				weather_1 = MIDNIGHT;
			}
			else if(_time < Hour(6))
			{
				weather_1 = DEEPNIGHT;
			}
			else if(_time < Hour(7))
			{
				weather_1 = EARLY_MORNING;
			}
			else if(_time < Hour(9))
			{
				weather_1 = MORNING;
			}
			else if(_time < Hour(16))
			{
				weather_1 = NOON;
			}
			else if(_time < Hour(18))
			{
				weather_1 = EVENING;
			}
			else if(_time < Hour(19))
			{
				weather_1 = SUNSET;
			}
			else if(_time < Hour(22))
			{
				weather_1 = NIGHT;
			}
			else
			{
				weather_1 = MIDNIGHT;
			}
		}

		RenderSettings.ambientSkyColor = Color.Lerp(weatherData[weather_1].ambientColor, weatherData[weather_2].ambientColor, weatherRate);
		skyMat.SetColor("_Color1", Color.Lerp(weatherData[weather_1].topSkyColor, weatherData[weather_2].topSkyColor, weatherRate));
		skyMat.SetColor("_Color2", Color.Lerp(weatherData[weather_1].horizonSkyColor, weatherData[weather_2].horizonSkyColor, weatherRate));
		skyMat.SetColor("_Color3", Color.Lerp(weatherData[weather_1].bottomSkyColor, weatherData[weather_2].bottomSkyColor, weatherRate));
		oceanMat.SetColor("_Color", Color.Lerp(weatherData[weather_1].oceanColor, weatherData[weather_2].oceanColor, weatherRate));
		plantMat.SetColor("_FresnelColor", Color.Lerp(weatherData[weather_1].plantFresnelColor, weatherData[weather_2].plantFresnelColor, weatherRate));
		grassGroundMat.SetColor("_FresnelColor", Color.Lerp(weatherData[weather_1].plantFresnelColor, weatherData[weather_2].plantFresnelColor, weatherRate));
		cloud.GetComponent<Renderer>().sharedMaterial.SetColor("_EmisColor", Color.Lerp(weatherData[weather_1].cloudColor, weatherData[weather_2].cloudColor, weatherRate));
		// Only the building color uses lightRate, so it can differ from the other blends, as in
		// the 18–19 band.
		backgroundMat.SetColor("_Color", Color.Lerp(weatherData[weather_1].buildingColor, weatherData[weather_2].buildingColor, lightRate));
		sunLight.GetComponent<Light>().color = Color.Lerp(weatherData[weather_1].sunColor, weatherData[weather_2].sunColor, weatherRate);

		float currentX = 0;
		bool isDay = true;
		// The sun's X angle comes from where the time sits in its span: 90 to 175 before 6:00, 10
		// to 175 from 6:00 to 18:00, and 0 to 90 after that. The same angle turns the sun light.
		if( _time < Hour (6) )
		{
			currentX = MathX.ConvertRate(_time, Hour(0), Hour(6), 90f, 175f);
			isDay = false;
		}
		else if( _time >= Hour(6) && _time < Hour(18) )
		{
			currentX = MathX.ConvertRate(_time, Hour(6), Hour(18), 10f, 175f);
			isDay = true;
		}
		else
		{
			isDay = false;
			currentX = MathX.ConvertRate(_time, Hour(18), Hour(24), 0, 90f);
		}
		sun.transform.localEulerAngles = new Vector3(currentX, -30f, 0f);
		// The offset picks the day half (0) or the night half (0.5) of the sun texture.
		sun.GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(isDay ? 0 : 0.5f, 0f));
		sunLight.gameObject.transform.localEulerAngles = new Vector3(currentX, 0f, 0f);

		// Night runs from 18:00 to 6:00. Building lamps use a shorter night, up to 3:00, so
		// between 3:00 and 6:00 the street lights and stars stay on while the lamp materials are
		// off.
		bool isNight = _time < Hour(6) || _time >= Hour(18);
		bool isGradientNight = _time < Hour(3) || _time >= Hour(18);

		sunLight.SetActive(!isNight);
		nightLight.SetActive(isNight);

		star.GetComponent<MeshRenderer>().enabled = isNight;

		if(isNight)
		{
			float alpha = 1;
			// Stars fade out from 3:00 to 6:00 and fade in from 18:00 to 21:00. In the hours
			// between, they stay fully opaque.
			if(_time >= Hour(3) && _time < Hour(6))
			{
				alpha = MathX.ConvertRate(_time, Hour(3), Hour(6), 1, 0);
			}
			else if(_time >= Hour(18) && _time < Hour(21))
			{
				alpha = MathX.ConvertRate(_time, Hour(18), Hour(21), 0, 1);
			}
			star.GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_Alpha", alpha);
			streetLightMat.EnableKeyword("_EMISSION");
		}
		else
		{
			streetLightMat.DisableKeyword("_EMISSION");
		}

		if(isGradientNight)
		{
			for(int i = 0; i < standardLightMat.Length; i++)
			{
				standardLightMat[i].EnableKeyword("_EMISSION");
			}
			for(int i = 0; i < mivanixLightMat.Length; i++)
			{
				mivanixLightMat[i].SetFloat("_enableEmission", 1f);
			}
			backgroundMat.SetFloat("_enableEmission", 1f);
			backgroundMat.mainTextureOffset = new Vector2(0, -0.35f);
		}
		else
		{
			for(int i = 0; i < standardLightMat.Length; i++)
			{
				standardLightMat[i].DisableKeyword("_EMISSION");
			}
			for(int i = 0; i < mivanixLightMat.Length; i++)
			{
				mivanixLightMat[i].SetFloat("_enableEmission", 0f);
			}
			backgroundMat.SetFloat("_enableEmission", 0f);
			backgroundMat.mainTextureOffset = new Vector2(0, 0);
		}

		// Shop lamp: white during the lamp night, black from 3:00 to 6:00, and dim grey (0.4) by
		// day.
		if(isGradientNight)
		{
			shopLightMat.SetColor("_EmissionColor", new Color(1f, 1f, 1f));
		}
		else if(isNight)
		{
			shopLightMat.SetColor("_EmissionColor", new Color(0f, 0f, 0f));
		}
		else
		{
			shopLightMat.SetColor("_EmissionColor", new Color(0.4f, 0.4f, 0.4f));
		}
	}

	/// <summary>
	/// Turns hours into minutes, e.g. Hour(18) = 1080.
	/// </summary>
	public float Hour(float hour)
	{
		return hour * 60;
	}

	/// <summary>
	/// Swaps two presets in place. Because the codes above are fixed indices, this changes which
	/// colors a code selects. Both indices must be in range.
	/// </summary>
	public void ExchangeWeather(int _first, int _second)
	{
		WeatherData value = weatherData[_first];
		weatherData[_first] = weatherData[_second];
		weatherData[_second] = value;
	}

	/// <summary>
	/// Raising the skip count flips the parity that GetCurrentTime uses for its 12-hour shift. The
	/// BGM picked here comes from the time before the skip, and the coroutine replaces it at the
	/// end.
	/// </summary>
	public void SkipTime()
	{
		// 魔法スタート
		SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<Animator>().SetBool(GodActionName.MagicDance, true);
		SoundManager.Instance.PlayStoppableSE(SoundManager.Instance.SE_magic, false);

		// 昼夜
		SoundManager.Instance.PlayBGM(WeatherManager.Instance.time >= Hour(6) && WeatherManager.Instance.time < Hour(18) ? SoundManager.Instance.BGM_noon : SoundManager.Instance.BGM_night);

		PlayerPrefs.SetInt(DataManager.SKIP_COUNT, PlayerPrefs.GetInt(DataManager.SKIP_COUNT) + 1);
		StartCoroutine(SkipTimeCoroutine());
	}

	public IEnumerator SkipTimeCoroutine()
	{
		GameManager.Instance.nextTimeText.gameObject.SetActive(false);

		SoundManager.Instance.audioBGM.pitch = 3f;
		cloud.GetComponent<CloudScript>().speed = 25;
		foreach(Transform car in GameManager.Instance.carBox.transform)
		{
			car.GetComponent<CarScript>().move = new Vector3(0, 0, 50);
		}
		GameManager.Instance.restTime = GameManager.Instance.GetRestTime();
		int maxPockleValue = GameManager.Instance.GetMaxPockleValue( GameManager.Instance.level );
		// Meter fill at the start of the skip, which then drains to 0 over the five seconds.
		float fillRate = (float)GameManager.Instance.restTime / (maxPockleValue * GameManager.time_interval);
		int startTime = time;
		int goalTime = startTime + (60*12);
		int weatherTime = time;
		float timer = 0;
		// Runs for five seconds. time advances from startTime to startTime + 720 and wraps at
		// 1440, e.g. from 20:00 (1200), halfway through is 1560, which becomes 120 (02:00).
		// Mathf.Lerp clamps its rate, so the last frame lands exactly 12 hours on.
		while( timer < 5)
		{
			timer += Time.deltaTime;
			weatherTime = (int)Mathf.Lerp(startTime, goalTime, timer/5f);
			if( weatherTime < (1440) )
			{
				time = weatherTime;
			}
			else
			{
				time = weatherTime - (1440);
			}
			ChangeWeaterBasedOnTime(true, time);
			GameManager.Instance.meterCircle.gameObject.SetActive(true);
			GameManager.Instance.meterCircleFull.gameObject.SetActive(false);
			GameManager.Instance.meterCircle.fillAmount = Mathf.Lerp(fillRate, 0f, timer/5f);
			yield return null;
		}
		SoundManager.Instance.audioBGM.pitch = 1f;

		if( time >= Hour(6) && time < Hour(18) )
		{
			SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_noon);
		}
		else
		{
			SoundManager.Instance.PlayBGM(SoundManager.Instance.BGM_night);
		}

		cloud.GetComponent<CloudScript>().speed = 0.5f;
		foreach(Transform car in GameManager.Instance.carBox.transform)
		{
			car.GetComponent<CarScript>().move = new Vector3(0, 0, 1);
		}


		// Spawns only the gap up to the level's maximum, e.g. max 5 with 3 present loads two, and
		// records the maximum as present.
		int appearPockleValue = PlayerPrefs.GetInt(DataManager.REST_POCKLE_VALUE);
		int createPockleValue = maxPockleValue - appearPockleValue;
		if(createPockleValue > 0)
		{
			PlayerPrefs.SetInt(DataManager.REST_POCKLE_VALUE, maxPockleValue);
			for(int i = 1; i <= createPockleValue; i++)
			{
				SingletonSerializedMonoBehaviour<PockleManager>.Instance.LoadPockle();
			}
		}

		// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds.
		GameManager.Instance.currentTime = System.DateTime.UtcNow.Ticks / 10000000;
		PlayerPrefsEx.SetLong(DataManager.TIME_FULL_POCKLE, GameManager.Instance.currentTime);
		DataManager.Instance.timeFullPockle = GameManager.Instance.currentTime; 

		GameManager.Instance.UpdateRadar();
		GameManager.Instance.nextTimeText.gameObject.SetActive(true);

		// 魔法終了　1
		GameManager.Instance.nextTimeText.text = string.Empty;
		SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<Animator>().SetBool(GodActionName.MagicDance, false);
		if(SingletonSerializedMonoBehaviour<PockleManager>.Instance.god.GetComponent<GodScript>().godMode == DataManager.GodMode.Camera)
		{
			SingletonSerializedMonoBehaviour<PockleManager>.Instance.SetGodMode(DataManager.GodMode.Return);
		}

		// Called after the loop, so the texture matches the final time.
		ChangeButterflyTex();
	}

	public void ChangeButterflyTex()
	{
		string path = "Prefab/Pockle/Butterfly/Butterfly";
		// Uses the same 18:00–6:00 night rule as ChangeWeaterBasedOnTime, and loads the texture
		// whose Resources path ends in "TexNight" or "Tex".
		bool isNight = WeatherManager.Instance.time < WeatherManager.Instance.Hour(6) || WeatherManager.Instance.time >= WeatherManager.Instance.Hour(18);
		if(isNight)
		{
			Texture night = Resources.Load(path + "TexNight") as Texture;
			butterflyMat.SetTexture("_MainTex", night);
		}
		else
		{
			Texture day = Resources.Load(path + "Tex") as Texture;
			butterflyMat.SetTexture("_MainTex", day);
		}
	}
}
