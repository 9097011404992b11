using UnityEngine;

/// <summary>
/// 数学にまつわるutility群
/// </summary>
public class MathX : MonoBehaviour {
	public MathX() { }
	/// <summary>
	/// 数値の割合を変換する
	/// </summary>
	/// <param name="_value">The value.</param>
	/// <param name="_min">Minimum value.</param>
	/// <param name="_max">Max value.</param>
	/// <param name="_from">From.</param>
	/// <param name="_to">To.</param>
	public static float ConvertRate(float _value, float _min, float _max, float _from, float _to) {
		// Maps _value from the range _min to _max onto _from to _to, clamped at the ends. For
		// example, 5 in 0 to 10 mapped onto 100 to 200 gives 150.
		float rate = Mathf.Clamp((_value - _min) / (_max - _min), 0.0f, 1.0f);
		return Mathf.Lerp(_from, _to, rate);
	}
}
