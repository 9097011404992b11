// Stand-in for the FxPro image effect: nothing is drawn; the component keeps its enabled state.
using UnityEngine;

public class FxPro : MonoBehaviour { }
