// Stand-in for EasyTouch (namespace HedgehogTeam.EasyTouch): the game only imports the namespace
// and calls nothing in it, so this holds just the library's main component, empty.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour { }
}
