// Stand-in for iOSHapticFeedback: no vibration; every Trigger is recorded.
using System.Collections.Generic;
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType { ImpactLight }

    /// <summary>Every feedback triggered, in order (kept across scenes).</summary>
    public static readonly List<iOSFeedbackType> triggered = new List<iOSFeedbackType>();

    static iOSHapticFeedback instance;
    /// <summary>The scene's component, or a new one kept across scene loads if there is none.</summary>
    public static iOSHapticFeedback Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<iOSHapticFeedback>();
            if (instance == null)
            {
                instance = new GameObject("iOSHapticFeedback").AddComponent<iOSHapticFeedback>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public void Trigger(iOSFeedbackType type) => triggered.Add(type);
}
