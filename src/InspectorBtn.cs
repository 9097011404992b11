/*
 * Only holds numbers and arrays edited in the inspector; it has no behaviour.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class InspectorBtn : MonoBehaviour {
	[HeaderAttribute("変更する色番号")]
	public int fromNo;
	public int toNo;

	public int[] orderNumber;
	public bool[] orderCheck;
}
