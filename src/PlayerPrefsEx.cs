using UnityEngine;

/// <summary>
/// PlayerPrefs にて Vector3 や Colorを扱う。
/// </summary>
public static class PlayerPrefsEx
{

	#region Fields
	//配列としてPlayerPrefsに保存する際の区切り文字
	const string SPLIT = ",";

	//文字列への変換ルール
	static System.Converter<float, string>	ConvertFloatToString;
	/// <summary>
	/// Conversion delegates declared here are never assigned in this class; every method formats
	/// inline with ToString instead.
	/// </summary>
	static System.Converter<int, string>	ConvertIntToString;
	static System.Converter<long, string>	ConvertLongToString;

	//-------------------------------
	#endregion
    #region bool

    /// <summary>
    /// bool値をPlayerPrefsに保存する。
    /// </summary>
    /// <param name="key"></param>
    /// <param name="boolean"></param>
    public static void SetBool(string key, bool boolean)
    {
        // Stored as an int because PlayerPrefs has no bool type; true is 1 and false is 0.
        if (boolean)
        {
            PlayerPrefs.SetInt(key, 1);
        }
        else
        {
            PlayerPrefs.SetInt(key, 0);
        }
    }

    /// <summary>
    /// bool値をPlayerPrefsから取得する。
    /// </summary>
    /// <param name="key"> Save key. If key is NOT found, will return false</param>
    /// <returns></returns>
    public static bool GetBool(string key)
    {
        // A missing key reads as 0, so an unsaved flag returns false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    //---------------------------------------

#endregion

	#region Vector3

	/// <summary>
	/// Vector3をPlayerPrefsに保存する。
	/// </summary>
	/// <param name="key"></param>
	/// <param name="vector"></param>
	public static void SetVector3(string key, Vector3 vector)
	{
		// Saved as a three-element float array under the same key, so GetFloatArray can read it
		// back too.
		var floatArray = new float[3];

		floatArray[0] = vector.x;
		floatArray[1] = vector.y;
		floatArray[2] = vector.z;

		SetFloatArray(key, floatArray);
	}


	/// <summary>
	/// Vector3をPlayerPrefsから取得する。
	/// </summary>
	/// <param name="key"> Save key.</param>
	/// <returns></returns>
	public static Vector3 GetVector3(string key)
	{
		// On a missing key the result is an empty array, and a zero vector is returned.
		var floatArray = GetFloatArray(key);
		if (floatArray.Length == 0)
		{
			return Vector3.zero;
		}

		return new Vector3(floatArray[0], floatArray[1], floatArray[2]);
	}

	//---------------------------------------

#endregion
    #region long

    public static void SetLong(string key, long value)
    {
        // Kept as a string because PlayerPrefs only stores 32-bit ints, which cannot hold a long.
        PlayerPrefs.SetString(key, value.ToString());
    }

    public static long GetLong(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Throws if the stored text is not a valid long, for example when the key was written
            // by SetInt.
            return long.Parse(PlayerPrefs.GetString(key));
        }
        Debug.LogError("KEYが存在しません");
        // A missing key logs an error and yields 0 instead of throwing.
        return 0;
    }

    //---------------------------------------

#endregion
	#region array

	/// <summary>
	/// float型の配列をPlayerPrefsに保存する。
	/// </summary>
	/// <param name="key"></param>
	/// <param name="floatArray"></param>
	public static void SetFloatArray(string key, float[] floatArray)
	{
		// An empty array leaves the key untouched, so the previous value stays and a later read
		// still sees it.
		if (floatArray.Length == 0)
		{
			Debug.Log("配列になってません");

			return;
		}

		// Joined with SPLIT, the separator the readers split on. Numbers are written with "." in
		// every locale.
		string strValue = string.Join(SPLIT, System.Array.ConvertAll(floatArray,(v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));

		PlayerPrefs.SetString(key, strValue);
	}


	/// <summary>
	/// float型の配列をPlayerPrefsから取得する。
	/// </summary>
	/// <param name="key"> Save key. If key is NOT found, will return float[0]</param>
	/// <returns></returns>
	public static float[] GetFloatArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			//区切り文字で分けて文字列型の配列に変換
			string[] strArray = PlayerPrefs.GetString(key).Split(SPLIT[0]);

			//入れ物用意
			float[] floatArray = new float[strArray.Length];

			//一つ一つfloat型に変換して元の配列に戻す
			for (int i = 0; i < strArray.Length; i++)
			{
				// Parsing uses the invariant culture, the one SetFloatArray writes with.
				floatArray[i] = float.Parse(strArray[i], System.Globalization.CultureInfo.InvariantCulture);
			}

			return floatArray;
		}
		// A missing key gives an empty array, never null.
		return new float[0];
	}
    /// <summary>
    /// int型の配列をPlayerPrefsに保存する。
    /// </summary>
    /// <param name="key"></param>
    /// <param name="intArray"></param>
    public static void SetIntArray(string key, int[] intArray)
    {
        if (intArray.Length == 0)
        {
            Debug.Log("配列になってません");

            return;
        }

        string strValue = string.Join(SPLIT, System.Array.ConvertAll(intArray, (v) => v.ToString()));

        PlayerPrefs.SetString(key, strValue);
    }
    /// <summary>
    /// just change the number in
    /// </summary>
    /// <param name="key">save array key</param>
    /// <param name="arrayNo">[0]~[4]</param>
    /// <param name="value">destination</param>
    public static void ExchangeIntArray(string key, int arrayNo, int value)
    {
        // Does nothing when the key is absent; arrayNo must be inside the stored length or the
        // index throws.
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArray = PlayerPrefs.GetString(key).Split(SPLIT[0]);
            // Only one slot is replaced; the other entries are rejoined as they were stored.
            strArray[arrayNo] = value.ToString();
            string strValue = string.Join(SPLIT, strArray);
            PlayerPrefs.SetString(key, strValue);
        }
    }

    /// <summary>
    /// int型の配列をPlayerPrefsから取得する。
    /// </summary>
    /// <param name="key"> Save key. If key is NOT found, will return int[0]</param>
    /// <returns></returns>
    public static int[] GetIntArray(string key)
    {
        // A missing key gives an empty array, never null.
        if (!PlayerPrefs.HasKey(key))
        {
            return new int[0];
        }

        //区切り文字で分けて文字列型の配列に変換
        string[] strArray = PlayerPrefs.GetString(key).Split(SPLIT[0]);

        //入れ物用意
        int[] intArray = new int[strArray.Length];

        //一つ一つint型に変換して元の配列に戻す
        for (int i = 0; i < strArray.Length; i++)
        {
            intArray[i] = int.Parse(strArray[i]);
        }

        return intArray;

    }
    /// <summary>
    /// long型の配列をPlayerPrefsに保存する。
    /// </summary>
    /// <param name="key"></param>
    /// <param name="longArray"></param>
    public static void SetLongArray(string key, long[] longArray)
    {
        if (longArray.Length == 0)
        {
            Debug.Log("配列になってません");

            return;
        }

        string strValue = string.Join(SPLIT, System.Array.ConvertAll(longArray, (v) => v.ToString()));

        PlayerPrefs.SetString(key, strValue);
    }
    /// <summary>
    /// just change the number in
    /// </summary>
    /// <param name="key">save array key</param>
    /// <param name="arrayNo">[0]~[4]</param>
    /// <param name="value">destination</param>
    public static void ExchangeLongArray(string key, int arrayNo, long value)
    {
        // Does nothing when the key is absent; arrayNo must be inside the stored length or the
        // index throws.
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArray = PlayerPrefs.GetString(key).Split(SPLIT[0]);
            strArray[arrayNo] = value.ToString();
            string strValue = string.Join(SPLIT, strArray);
            PlayerPrefs.SetString(key, strValue);
        }
    }

    /// <summary>
    /// long型の配列をPlayerPrefsから取得する。
    /// </summary>
    /// <param name="key"> Save key. If key is NOT found, will return long[0]</param>
    /// <returns></returns>
    public static long[] GetLongArray(string key)
    {
        // A missing key gives an empty array, never null.
        if (PlayerPrefs.HasKey(key))
        {
            //区切り文字で分けて文字列型の配列に変換
            string[] strArray = PlayerPrefs.GetString(key).Split(SPLIT[0]);

            //入れ物用意
            long[] longArray = new long[strArray.Length];

            //一つ一つlong型に変換して元の配列に戻す
            for (int i = 0; i < strArray.Length; i++)
            {
                longArray[i] = long.Parse(strArray[i]);
            }

            return longArray;
        }
        else
        {
            return new long[0];
        }
    }

    /// <summary>
    /// Sting型の配列をPlayerPrefsに保存する。
    /// </summary>
    /// <param name="key"></param>
    /// <param name="_stringArray"></param>
    public static void SetStringArray(string key, string[] _stringArray)
    {
        // An empty array is not saved, so an old value under the key survives.
        if (_stringArray.Length == 0)
        {
            Debug.Log("配列になってません");

            return;
        }
        //各要素をコンマで区切ってstringに保存(それぞれ違う文字で区切る)
        string strValue = string.Join("|", _stringArray);

        //コンマで区切ったstringを保存
        PlayerPrefs.SetString(key, strValue);
    }

    /// <summary>
    /// Returns null for a missing key, unlike the number-array readers which return an empty array.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Splits on "|" to match SetStringArray; an element that itself holds "|" comes back
            // as two elements.
            return PlayerPrefs.GetString(key).Split("|"[0]);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Joined with commas, so any string holding a comma reads back as several items.
    /// </summary>
    public static void SetStringList(string key, System.Collections.Generic.List<string> _stringList)
    {
        if (_stringList.Count == 0)
        {
            Debug.Log("配列になってません");
            return;
        }
        string strvalue = string.Join(SPLIT, _stringList.ToArray());
        PlayerPrefs.SetString(key, strvalue);
    }

    public static System.Collections.Generic.List<string> GetStringList(string key)
    {
        if (PlayerPrefs.HasKey(key))    
        {
            return new System.Collections.Generic.List<string>(PlayerPrefs.GetString(key).Split(SPLIT[0]));
        }
        else
        {
            // Returns null for a missing key; callers must check before using Count.
            return null;
        }
    }

    public static void SetDictionary(string key, System.Collections.Generic.Dictionary<string, int> _distionary)
    {
        if (_distionary.Count == 0)
        {
            Debug.Log("まだデータに値がありません");
            return;
        }
        string strvalue = string.Empty;

        foreach(var a in _distionary)
        {
            // Each pair gets a leading "|", e.g. {a:1, b:2} becomes "|a:1|b:2".
            strvalue += "|" + a.Key + ":" + a.Value;
        }

        PlayerPrefs.SetString(key, strvalue);
    }

    public static System.Collections.Generic.Dictionary<string, int> GetDictionary(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            System.Collections.Generic.Dictionary<string, int> dict = new System.Collections.Generic.Dictionary<string, int>();

            string[] splitValue = PlayerPrefs.GetString(key).Split("|"[0]);

            // Starts at 1 because the leading "|" makes the first split element empty.
            for(int i = 1; i < splitValue.Length; i++)
            {
                string[] valtodic = splitValue[i].Split(":"[0]);
                // Keys holding ":" or "|" break parsing; a repeated key keeps the last value.
                dict[valtodic[0]] = int.Parse(valtodic[1]);
            }

            return dict;
        }
        Debug.Log("指定されたキーのデータはありません");
        return null;
    }
    //---------------------------
    #endregion

}
