/*
 * Wobbles each non-null shadow around startPos on X and Z by Perlin noise shifted to about
 * -0.5..0.5, sampled along time divided by three. rand[i] selects each shadow's noise track, and
 * all arrays are indexed in parallel with shadows.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ShadowMoving : MonoBehaviour {
	[ReadOnly]
	public GameObject[] shadows;
	[ReadOnly]
	public Vector3[] startPos;
	[ReadOnly]
	public float[] rand;
	[Range(-0.5f, 0.5f)]
	public float[] xValue;
	[Range(-0.5f, 0.5f)]
	public float[] zValue;

	void Update() {
		for(int i = 0; i < shadows.Length; i++) {
			if(shadows[i] != null) {
				xValue[i] = Mathf.PerlinNoise(rand[i], Time.time / 3f) - 0.5f;
				zValue[i] = Mathf.PerlinNoise(Time.time / 3f, rand[i]) - 0.5f;
				Vector3 pos = startPos[i];
				pos.x += xValue[i];
				pos.z += zValue[i];
				shadows[i].transform.position = pos;
			}
		}
	}
}
