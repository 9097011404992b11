// Stand-in for the standard assets' Blur image effect (UnityStandardAssets.ImageEffects): nothing is
// drawn; the component keeps the settings the game gives it and its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        /// <summary>Blur passes (more is blurrier).</summary>
        public int iterations = 3;
        /// <summary>Spread of each pass.</summary>
        public float blurSpread = 0.6f;
    }
}
