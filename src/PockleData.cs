/*
 * Stores pockle fields as parallel string arrays in a ScriptableObject asset, read by index.
 */
using UnityEngine;

// ポッケルのデータ
public class PockleData : ScriptableObject
{

    // Data
    public string[] nameEn;//名前
    public string[] nameJa;
    public string[] heart;
    public string[] goldHeart;
    public string[] requireObj;
    public string[] appearObjName;
    public string[] appearPosNum;
    public string[] captionJa;
}
