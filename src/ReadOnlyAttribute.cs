/*
 * An empty PropertyAttribute used as a marker on serialized fields, as in BoxScript and
 * FollowTextScript.
 */
using UnityEngine;


public class ReadOnlyAttribute : PropertyAttribute
{

}
