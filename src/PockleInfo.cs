/*
 * A serializable record of a name and two integer counts. Odin Inspector attributes lay it out as
 * one horizontal row with the name shown as read-only text.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class PockleInfo
{
    [HorizontalGroup("Group", 0.25f)]
    [HideLabel]
    [DisplayAsString]
    public string name;
    [HorizontalGroup("Group", 0.1f)]
    [LabelText("発見")]
    [LabelWidth(30)]
    public int find;
    [HorizontalGroup("Group", 0.1f)]
    [LabelText("ランク")]
    [LabelWidth(45)]
    public int rank;
}
