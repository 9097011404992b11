/*
 * Keeps story lines as parallel string arrays: speaker, action, and text in four language columns.
 */
using UnityEngine;

//ストーリーモードのデータ
public class StoryData : ScriptableObject
{
    public string[] character;
    public string[] actionName;
    public string[] textJa;
    public string[] textEn;
    public string[] textTw;
    public string[] textCn;
}
