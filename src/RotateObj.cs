using UnityEngine;

public class RotateObj : MonoBehaviour {

	/// <summary>
	/// 自身のTransformコンポーネント
	/// </summary>
	private Transform _transform;
	/// <summary>
	/// 回す値
	/// </summary>
	public Vector3 _rotation;

	void Start () {
		//自分にアタッチされているオブジェクトのTransformを取得
		_transform = GetComponent<Transform>();
	}

	/// <summary>
	/// The rotation is applied per frame, not per second, so the turning speed follows the frame
	/// rate.
	/// </summary>
	void Update () {
		//回転分の値を渡す
		_transform.Rotate(_rotation);
	}
}
