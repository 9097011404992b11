/*
 * Holds decoration records as parallel string arrays in a ScriptableObject asset.
 */
using UnityEngine;

public class DecorationData : ScriptableObject {

    // Data
    public string[] nameEn;
    public string[] nameJa;
    public string[] paymentType;
    public string[] price;
    public string[] level;
}
