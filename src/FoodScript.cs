/*
 * Holds a single integer heart value, set per instance in the Inspector.
 */
using UnityEngine;

public class FoodScript : MonoBehaviour
{
    public int heartValue;
}
