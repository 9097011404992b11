/*
 * Scrolls the _NormalTex offset of the renderer's shared material, wrapping each axis into 0..1.
 * At 0.01 per second, one cycle takes 100 seconds.
 */
using UnityEngine;

public class ScrollTextureRefraction : MonoBehaviour {
	private Renderer _renderer;
	public float scrollSpeedX = 0.01f;
	public float scrollSpeedY = 0.01f;
	
	void Start () {
		_renderer = GetComponent<Renderer>();
		_renderer.sharedMaterial.SetTextureOffset ("_NormalTex", Vector2.zero);
	}

	void Update () {
		float x = Mathf.Repeat (Time.time * scrollSpeedX, 1);
		float y = Mathf.Repeat (Time.time * scrollSpeedY, 1);
		Vector2 offset = new Vector2(x, y);
		_renderer.sharedMaterial.SetTextureOffset ("_NormalTex", offset);
	}
}
