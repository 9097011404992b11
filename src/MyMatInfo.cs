/*
 * Shows hit feedback on a renderer. Start caches its shared materials, SetRedMateral(true) fills
 * every slot with DecorationManager's exceptionMat, and false puts the cached array back, so Start
 * must run first.
 */
using UnityEngine;

public class MyMatInfo : MonoBehaviour
{

    [ReadOnly] public Material[] myMaterials;
    private Renderer myRenderer;

    // Use this for initialization
    void Start()
    {
        myRenderer = GetComponent<Renderer>();
        myMaterials = myRenderer.sharedMaterials;
    }

    public void SetRedMateral(bool _isHit)
    {
        if (_isHit)
        {
            // The array has the cached length, so every submesh slot gets the highlight.
            Material[] hitMaterials = new Material[myMaterials.Length];
            for (int i = 0; i < hitMaterials.Length; i++)
            {
                hitMaterials[i] = DecorationManager.Instance.exceptionMat;
            }
            myRenderer.sharedMaterials = hitMaterials;
        }
        else
        {
            myRenderer.sharedMaterials = myMaterials;
        }
    }
}
