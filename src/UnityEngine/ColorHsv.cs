/*
 * Converts between Unity Colors and integer HSV, with hue in degrees and saturation and value on
 * 0..255. The int FromHsv wraps hue, clamps s and v, and scales them for the float version, which
 * builds RGB from the 60-degree hue sector. ColorExtension reads h, s and v back from a Color, and
 * Offset combines both directions to shift a colour. Every produced Color has alpha 1.
 */
using UnityEngine;

namespace UnityEngine {
/// <summary>
/// 色情報を利用するために上下関係にないのでstatic化
/// </summary>
public static class ColorHSV{
	/// <summary>
	/// Hsvから色Clolrを返す関数
	/// </summary>
	/// <param name="h">Hは色相 0～360で指定してください。</param>
	/// <param name="s">Sは彩度 0～255で指定してください。</param>
	/// <param name="v">Vは明度 0～255で指定してください。</param>
	/// <returns>Hsvに対応した色</returns>
	public static Color FromHsv(int h, int s, int v){
		// Wraps hue into 0..359: 370 becomes 10, and -30 becomes 330.
		while(h >= 360){
			h = h-360;
		}
		while(h < 0){
			h = h + 360;
		}

		if(s > 255){
			s = 255;
		}
		if(s < 0){
			s = 0;
		}
		if(v > 255){
			v = 255;
		}
		if(v < 0){
			v = 0;
		}

		float hValue = (float)h;
		// For example, s = 128 becomes about 0.502.
		float sValue = (float)s/255;
		float vValue = (float)v/255;
		return FromHsv(hValue, sValue, vValue);
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException outside h 0..360 or s and v 0..1. The int overload always
	/// passes values inside these ranges.
	/// </summary>
	private static Color FromHsv(float h, float s, float v){
		if(h > 360){
			throw new System.ArgumentOutOfRangeException("h", h, "0～360で指定してください。");
		}
		if(h < 0){
			throw new System.ArgumentOutOfRangeException("h", h, "0～360で指定してください。");
		}
		if(s > 1){
			throw new System.ArgumentOutOfRangeException("s", s, "0.0～1.0で指定してください。");
		}
		if(s < 0){
			throw new System.ArgumentOutOfRangeException("s", s, "0.0～1.0で指定してください。");
		}
		if(v > 1){
			throw new System.ArgumentOutOfRangeException("v", v, "0.0～1.0で指定してください。");
		}
		if(v < 0){
			throw new System.ArgumentOutOfRangeException("v", v, "0.0～1.0で指定してください。");
		}

		Color col = Color.clear;

		// Zero saturation gives a grey at brightness v.
		if(s == 0){
			col = new Color(v, v, v);
		}else{
			// hi is the hue sector and f the position within it. For example, h = 90, s = 1, v = 1
			// gives hi 1, f 0.5, l 0.5 and m 0, so case 1 yields (0.5, 1, 0).
			int hi = (int)(Mathf.Floor(h/60) % 6);
			float f = h/60 - hi;
			float m = v * (1 - s);
			float l = v * (1 - f * s);
			float r = v * (1 - (1-f) * s);

			float r2 = 0f;
			float g2 = 0f;
			float b2 = 0f;

			switch(hi){
			case 0:
				r2 = v;
				g2 = r;
				b2 = m;
				break;
			case 1:
				r2 = l;
				g2 = v;
				b2 = m;
				break;
			case 2:
				r2 = m;
				g2 = v;
				b2 = r;
				break;
			case 3:
				r2 = m;
				g2 = l;
				b2 = v;
				break;
			case 4:
				r2 = r;
				g2 = m;
				b2 = v;
				break;
			case 5:
				r2 = v;
				g2 = m;
				b2 = l;
				break;
			default:
				//なんでもない
				break;
			}
			col = new Color(r2, g2, b2);
		}
		return col;

	}
}

/// <summary>
/// Colorオブジェクトを拡張する関数
/// </summary>
public static class ColorExtension {
	/// <summary>
	/// Colorオブジェクトからhを取得する
	/// </summary>
	public static int h(this Color c){
		// Black and greys return 0. Otherwise hue is taken from the largest channel; for example,
		// (1, 0.5, 0) gives 60 × 0.5 = 30.
		float min = Mathf.Min(c.r, c.g, c.b);
		float max = Mathf.Max(c.r, c.g, c.b);
		if (max == 0F || max == min){
			return 0;
		}
		float h = 0F;
		if (max == c.r){
			h = 60F * (c.g - c.b) / (max - min);
		}
		else if (max == c.g){
			h = 60F * (c.b - c.r) / (max - min) + 120F;
		}
		else if (max == c.b){
			h = 60F * (c.r - c.g) / (max - min) + 240F;
		}
		// Only the red branch can go negative; for example, (1, 0, 0.5) gives -30, which wraps to
		// 330.
		if (h < 0F){
			h += 360F;
		}
		return (int) Mathf.Round (h);
	}
	/// <summary>
	/// Colorオブジェクトからsを取得する
	/// </summary>
	public static int s(this Color c){
		float min = Mathf.Min(c.r, c.g, c.b);
		float max = Mathf.Max(c.r, c.g, c.b);

		if( max == 0F ){
			return 0;
		}
		// Truncates, so (1, 0.5, 0.5) gives 127 rather than 128.
		return (int)(255F * (max - min) / max);
	}
	/// <summary>
	/// Colorオブジェクトからvを取得する
	/// </summary>
	public static int v(this Color c){
		// Truncates the largest channel scaled to 255, so 1.0 gives 255.
		return (int)(255F * Mathf.Max(new float[] { c.r, c.g, c.b }));
	}
	/// <summary>
	/// Round-trips through integer HSV, so truncation can shift a colour even with zero offsets.
	/// Out-of-range sums are wrapped or clamped by FromHsv.
	/// </summary>
	public static Color Offset(this Color c, int offsetH, int offsetS, int offsetV ){
		int currH = c.h();
		int currS = c.s();
		int currV = c.v();

		int h = currH + offsetH;
		int s = currS + offsetS;
		int v = currV + offsetV;

		return ColorHSV.FromHsv(h, s, v);
	}
	/// <summary>
	/// Lists RGB as floats followed by the integer h, s and v values.
	/// </summary>
	public static string ToString2(this Color c){
		return string.Format( "R={0}, G={1}, B={2}, H={3}, S={4}, V={5}", c.r, c.g, c.b, c.h(), c.s(), c.v() );
	}
}
}
