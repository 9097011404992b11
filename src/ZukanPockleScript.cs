/*
 * Assembles a pockle model from Resources assets named after it. SelectTexture sets the body
 * material and instantiates the head, body, hand and wing prefabs that exist. It hands each part
 * to SetParameter, which attaches it to a bone of the given rig with a fixed local pose and layer.
 * A pockle whose found count is below one gets the manager's black material instead. The part
 * fields keep the most recent instances.
 */
using UnityEngine;

//ポッケルへの各パーツを制御する
[RequireComponent(typeof(Animator))]
public class ZukanPockleScript : MonoBehaviour {

	// ID
	[Header("情報")]
	[ReadOnlyAttribute]
	public int pockleNo;

	// 所持品
	[Header("所持品")]

	// 体
	[ReadOnlyAttribute]
	public GameObject bodyModel;

	// 頭
	[ReadOnlyAttribute]
	public GameObject headModel;

	// 手
	[ReadOnlyAttribute]
	public GameObject handModel;

	// 羽根
	[ReadOnlyAttribute]
	public GameObject wingModel;




    public void SelectTexture(GameObject _pockle, string _pockleName)
    {
        // GetValueEx is given 0 as its fallback; the pockle counts as found at a count of 1 or
        // more.
        bool isFound = SingletonSerializedMonoBehaviour<PockleManager>.Instance.dictFoundCount.GetValueEx(_pockleName, 0) >= 1;

        // For the name King this gives Prefab/Pockle/King/King, and the parts load from KingMat,
        // KingHead, KingBody, KingHand and KingWing.
        var path = "Prefab/Pockle/" + _pockleName + "/" + _pockleName;

        // Load serves as an existence test here; with no material the method logs an error and
        // still attaches the parts.
        if (Resources.Load(path + "Mat"))
        {
            Material mat = Resources.Load(path + "Mat") as Material;

            // The rig needs a direct child named BODY, otherwise Find returns null and this line
            // throws.
            _pockle.transform.Find("BODY").GetComponent<Renderer>().material = isFound ? mat : SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;

            // BODY_LOW is optional and gets the same material when present.
            if (_pockle.transform.Find("BODY_LOW"))
            {
                _pockle.transform.Find("BODY_LOW").GetComponent<Renderer>().material = isFound ? mat : SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;
            }
        }
        else
            Debug.LogError(path + "Matという名前のファイルは存在しません");


        // 頭はめ
        var filePath = path + "Head";
        if (Resources.Load(filePath))
        {
            GameObject obj = Instantiate(Resources.Load(filePath)) as GameObject;
            SetParameter(obj, _pockle, "metarig/hips/spine/neck/head", "head");
            headModel = obj;
            if (!isFound)
            {

                // Renderer.materials hands back a copied array, so the replaced entries take
                // effect only when the array is assigned back below.
                var materials = obj.GetComponent<Renderer>().materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;
                }
                // The head prefab's root must carry a MeshRenderer for this assignment.
                obj.GetComponent<MeshRenderer>().materials = materials;// 黒色化
            }
        }

        // 体はめ
        filePath = path + "Body";
        if (Resources.Load(filePath))
        {
            GameObject obj = Instantiate(Resources.Load(filePath)) as GameObject;
            SetParameter(obj, _pockle, "metarig/hips", "body");
            bodyModel = obj;
            if (!isFound)
            {
                var materials = obj.GetComponent<Renderer>().materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;
                }
                obj.GetComponent<MeshRenderer>().materials = materials;// 黒色化
            }
        }

        // 手はめ
        filePath = path + "Hand";
        if (Resources.Load(filePath))
        {
            GameObject obj = Instantiate(Resources.Load(filePath)) as GameObject;
            SetParameter(obj, _pockle, "metarig/hips/spine/shoulder.R/upper_arm.R/forearm.R", "hand");
            handModel = obj;
            if (!isFound)
            {
                var materials = obj.GetComponent<Renderer>().materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;
                }
                obj.GetComponent<MeshRenderer>().materials = materials;// 黒色化
            }
        }

        // 羽はめ
        filePath = path + "Wing";
        if (Resources.Load(filePath))
        {
            GameObject obj = Instantiate(Resources.Load(filePath)) as GameObject;
            SetParameter(obj, _pockle, "metarig/hips/spine", "wing");
            wingModel = obj;
            if (!isFound)
            {
                // Only the first Renderer found on the wing or its children gets the black
                // material.
                obj.GetComponentInChildren<Renderer>().material = SingletonMonoBehaviour<ZukanManager>.Instance.blackMat;
            }
        }
        else
        {
            // Without a dedicated wing prefab, the listed pockles get no wing and every other one
            // gets the shared Prefab/Pockle/wing.
            switch (_pockleName)
            {
                case "Turtle":
                case "King":
                case "Peacock":
                case "Samurai":
                case "Worm":
                case "Diver":
                    break;
                default:
                    filePath = "Prefab/Pockle/wing";
                    GameObject objwing = Instantiate(Resources.Load(filePath)) as GameObject;
                    SetParameter(objwing, _pockle, "metarig/hips/spine", "wing");
                    wingModel = objwing;
                    break;
            }
        }
    }

    /// <summary>
    /// Attaches a part under the bone at _path in _clone, shrinks it to 0.01 scale, applies the
    /// pose for _name and copies the rig's layer.
    /// </summary>
    void SetParameter(GameObject _obj, GameObject _clone, string _path, string _name)
    {
        // Reparenting keeps the world pose, so the local values set next override it; a name
        // outside the four cases keeps whatever local pose reparenting left.
        _obj.transform.parent = _clone.transform.Find(_path).gameObject.transform;
        _obj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        switch (_name)
        {
            case "head":
                _obj.transform.localPosition = new Vector3(0.0f, -0.107f, 0.0038f);
                _obj.transform.localEulerAngles = new Vector3(0.36f, 0.0f, 0.0f);
                break;
            case "body":
                _obj.transform.localPosition = new Vector3(0.0f, -0.007f, 0.038f);
                _obj.transform.localEulerAngles = new Vector3(-60.0f, 0.0f, 0.0f);
                break;
            case "wing":
                _obj.transform.localPosition = new Vector3(0.0f, -0.04f, 0.0025f);
                _obj.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                break;
            case "hand":
                _obj.transform.localPosition = new Vector3(0.099f, -0.037f, -0.01f);
                _obj.transform.localEulerAngles = new Vector3(2.3f, 6.3f, 102.4f);
                break;
        }
        _obj.layer = _clone.layer;
        // Iterating a Transform visits direct children only, so deeper descendants keep their own
        // layer.
        foreach (Transform child in _obj.transform)
        {
            child.gameObject.layer = _clone.layer;
        }
    }
}
