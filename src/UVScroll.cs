using UnityEngine;


//テレビの広告に使用する
//UVのスクロールスクリプト
public class UVScroll : MonoBehaviour
{
    Renderer texRenderer;
    public float scrollSpeed = 0.1f;


    // Use this for initialization
    void Start()
    {
        texRenderer = transform.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // x stays in [0,1); at speed 0.1 one full scroll takes 10 seconds.
        float x = Mathf.Repeat(Time.time * scrollSpeed, 1);
        Vector3 offset = new Vector3(x, -x, 0);
        // Shared material, so every renderer using it scrolls together.
        texRenderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
    }
}
