/*
 * Holds the level-up point values as a string array in a ScriptableObject asset.
 */
using UnityEngine;

// レベルアップ関連のデータ
public class LevelData : ScriptableObject {

	public string[] levelUpPoint ;
}
