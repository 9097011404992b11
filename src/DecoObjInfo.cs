/*
 * Runs on a placeable decoration. While it is DecorationManager's buildObj, its trigger callbacks
 * track overlaps with obstacles, other decorations and pockles, tint its meshes red and disable
 * the complete button. It also holds motion coroutines that read belongPockle, which is set from
 * outside: each loops while belongPockle is set, then eases its seat or body back to a rest pose
 * once it is cleared. The seat-based ones find the seat two parents above the rider, so a rider
 * must be assigned before they start. InitSetting adds the components the trigger checks depend
 * on.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;

public class DecoObjInfo : MonoBehaviour
{
    /// <summary>
    /// True while the object being placed overlaps a blocking collider; it drives both the red tint
    /// and the complete button.
    /// </summary>
    [ReadOnly]
    public bool ishit = false;
    public PocklePos[] pocklePos;
    [ReadOnly]
    public GameObject belongPockle;
    public GameObject ridableColObj;
    [ReadOnly]
    public GameObject deleteCard;

    //エフェクトのサイズ
    public Vector3 particleSize = Vector3.one;


    /// <summary>
    /// Inspector button that sets the layer and tag and adds a trigger BoxCollider plus a
    /// kinematic, fully frozen Rigidbody, so trigger callbacks fire without physics moving the
    /// object. MyMatInfo goes onto direct children only, and those are the objects SetAllMaterial
    /// can tint.
    /// </summary>
    [Button("初期設定", ButtonSizes.Large), GUIColor(1, 0, 0, 1)]
    void InitSetting()
    {
        gameObject.layer = LayerMask.NameToLayer(LayerName.Decoration);
        gameObject.tag = TagName.Decoration;

        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.isTrigger = true;

        Rigidbody rig = gameObject.AddComponent<Rigidbody>();
        rig.useGravity = false;
        gameObject.GetComponent<Rigidbody>().isKinematic = true;
        gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        gameObject.AddComponent<LODGroup>();

        foreach (Transform childT in gameObject.transform)
        {
            GameObject _child = childT.gameObject;
            _child.AddComponent<MyMatInfo>();
        }
    }

    void Start()
    {
        // Hides each position marker's mesh at runtime; entries without a posObj are skipped, and
        // every posObj that is set needs a MeshRenderer.
        if (pocklePos.Length > 0)
        {
            for (int i = 0; i < pocklePos.Length; i++)
            {
                if (pocklePos[i].posObj != null)
                    pocklePos[i].posObj.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// 赤色の当たり判定表示の更新
    /// </summary>
    /// <param name="_obj"></param>
    /// <param name="_isHit"></param>
    public void SetAllMaterial(GameObject _obj, bool _isHit)
    {
        // Depth-first over the whole hierarchy: an object without MyMatInfo is not tinted, but its
        // children are still visited.
        if (_obj.GetComponent<MyMatInfo>())
            _obj.GetComponent<MyMatInfo>().SetRedMateral(_isHit);
        foreach (Transform childObj in _obj.transform)
            SetAllMaterial(childObj.gameObject, _isHit);
    }

    /// <summary>
    /// 何かに当たっている
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerEnter(Collider col)
    {
        // Only the object currently being placed reacts; decorations already placed ignore their
        // triggers. Any blocking tag marks a hit and greys out the complete button.
        if (DecorationManager.Instance.buildObj == gameObject)
        {
            if (col.tag == TagName.Obstacle || col.tag == TagName.Decoration || col.tag == TagName.Pockle)
            {
                ishit = true;
                SetAllMaterial(gameObject, ishit);
                DecorationManager.Instance.btnComplete.interactable = !ishit;
            }
        }
    }

    /// <summary>
    /// 何かに当たっている
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerStay(Collider col)
    {
        // Restores the hit state when one of several overlaps ends. For example, inside A and B,
        // leaving A clears ishit in OnTriggerExit, and the next Stay from B sets it back to true.
        if (ishit == false)
        {
            if (DecorationManager.Instance.buildObj == gameObject)
            {
                if (col.tag == TagName.Obstacle || col.tag == TagName.Decoration || col.tag == TagName.Pockle)
                {
                    ishit = true;
                    SetAllMaterial(gameObject, ishit);
                    DecorationManager.Instance.btnComplete.interactable = !ishit;
                }
            }
        }
    }

    /// <summary>
    /// 何かに当たり終わった
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerExit(Collider col)
    {
        // Any blocking collider leaving clears ishit, even if others still overlap; OnTriggerStay
        // sets it again on the next physics step.
        if (DecorationManager.Instance.buildObj == gameObject)
        {
            if (col.tag == TagName.Obstacle || col.tag == TagName.Decoration || col.tag == TagName.Pockle)
            {
                ishit = false;
                SetAllMaterial(gameObject, ishit);
                DecorationManager.Instance.btnComplete.interactable = !ishit;

            }
        }
    }

    /// <summary>
    /// 上空到着→下降の動き
    /// </summary>
    /// <returns></returns>
    public IEnumerator BalloonShip()
    {
        // Waits 1.5 seconds, then casts down from height 40 above the object for up to 50 units on
        // the ground layer. With no hit, _groundPos stays at the world origin.
        yield return new WaitForSeconds(1.5f);
        Vector3 _rayStartPos = transform.position;
        _rayStartPos.y = 40f;
        Vector3 _groundPos = Vector3.zero;
        Ray ray = new Ray(_rayStartPos, -transform.up);
        int _layerMask = TouchManager.Instance.groundLayer;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 50, _layerMask))
        {
            _groundPos = hit.point;
        }

        Vector3 _SkyPos = _groundPos;
        // The cruising height is 20 to 59 units above the ground, because the integer Random.Range
        // excludes its maximum.
        _SkyPos.y += Random.Range(20, 60);
        if (belongPockle == null)
        {
            // Each frame moves deltaTime/2 of the remaining distance, about 0.8% at 60 fps, an
            // easing approach that stops within 1 unit. If a rider boards on the way up, the loop
            // exits and the coroutine ends.
            while (Vector3.Distance(transform.position, _SkyPos) >= 1f)
            {
                transform.position = Vector3.Lerp(transform.position, _SkyPos, Time.deltaTime / 2f);
                if (belongPockle != null)
                    break;
                yield return null;
            }
        }
        else
        {
            // A ship that starts with a rider sinks toward the ground while ridden, then climbs to
            // its sky height after the rider leaves.
            while (belongPockle != null)
            {
                transform.position = Vector3.Lerp(transform.position, _groundPos, Time.deltaTime / 2f);
                if (belongPockle == null)
                    break;
                yield return null;
            }
            while (Vector3.Distance(transform.position, _SkyPos) >= 1f)
            {
                transform.position = Vector3.Lerp(transform.position, _SkyPos, Time.deltaTime / 2f);
                yield return null;
            }
        }
        Debug.Log("BalloonShipコルーチン終了");

    }

    /// <summary>
    /// 上がったり下りたり
    /// </summary>
    /// <returns></returns>
    public IEnumerator Balloon()
    {
        Vector3 _pos = transform.position;
        while (belongPockle != null)
        {
            _pos = transform.position;
            // PingPong(Time.time, 2) runs 0 to 2, so the target height bobs between 1 and 3, and
            // the Lerp smooths the motion toward it.
            _pos.y = 1 + Mathf.PingPong(Time.time, 2);
            transform.position = Vector3.Lerp(transform.position, _pos, Time.deltaTime);
            yield return null;
        }
        // After the rider leaves, the object settles to y = 0 at its last x and z. Unity's
        // overloaded null check skips this if the component was destroyed.
        _pos.y = 0;
        if (this != null)
        {
            float timer = 0;
            while (timer < 1)
            {
                // The timer reaches 1 after about 10 seconds; the Lerp weight rises with it, so
                // the approach speeds up and ends exactly on target.
                timer += Time.deltaTime / 10;
                transform.position = Vector3.Lerp(transform.position, _pos, timer);
                yield return null;
            }
        }



        Debug.Log("Balloonコルーチン終了");
    }

    /// <summary>
    /// 上下に振る
    /// </summary>
    /// <returns></returns>
    public IEnumerator Blanco()
    {
        // Needs belongPockle set on entry: the seat is the rider's grandparent transform.
        GameObject _seat = belongPockle.transform.parent.gameObject.transform.parent.gameObject;
        float _X = _seat.transform.localEulerAngles.x;
        Vector3 _angle = _seat.transform.localEulerAngles;
        float timer = 0;
        while (belongPockle != null)
        {
            if (timer <= 1)
            {
                // Ramps the follow weight from 0 to just past 1 over about 50 seconds; for
                // example, after 10 seconds it is about 0.2, so the swing starts gently.
                timer += Time.deltaTime / 50;
            }
            // Target pitch swings between -120 and -60 degrees, centred on -90.
            _X = Mathf.Sin(Time.time * 1.5f) * 30 - 90;
            _angle.x = Mathf.LerpAngle(_angle.x, _X, timer);
            _seat.transform.localEulerAngles = _angle;
            yield return null;
        }

        if (this != null)
        {
            timer = 0;
            while (timer < 1)
            {
                timer += Time.deltaTime / 10;
                _angle.x = Mathf.LerpAngle(_angle.x, -90, timer);
                _seat.transform.localEulerAngles = _angle;
                yield return null;
            }
            // Snaps to (-90, 0, 0), which also zeroes the seat's y and z angles.
            _seat.transform.localEulerAngles = new Vector3(-90, 0, 0);
        }


        Debug.Log("Blancoコルーチン終了");

    }

    /// <summary>
    /// 左右に揺れる
    /// </summary>
    /// <returns></returns>
    public IEnumerator Seesaw()
    {
        // Same pattern as Blanco, but it rolls the seat about z.
        GameObject _seat = belongPockle.transform.parent.gameObject.transform.parent.gameObject;
        float _Z = _seat.transform.localEulerAngles.z;
        Vector3 _angle = _seat.transform.localEulerAngles;
        float timer = 0;
        while (belongPockle != null)
        {
            if (timer <= 1)
            {
                timer += Time.deltaTime / 50;
            }
            // Target roll swings within ±12 degrees; the rest pose is -10 degrees, set exactly by
            // the snap below.
            _Z = Mathf.Sin(Time.time * 1.5f) * 12.0f;
            _angle.z = Mathf.LerpAngle(_angle.z, _Z, timer);
            _seat.transform.localEulerAngles = _angle;
            yield return null;
        }

        timer = 0;
        if (this != null)
        {
            while (timer < 1)
            {
                timer += Time.deltaTime / 10;
                _angle.z = Mathf.LerpAngle(_angle.z, -10, timer);
                _seat.transform.localEulerAngles = _angle;
                yield return null;
            }
            _seat.transform.localEulerAngles = new Vector3(0, 0, -10);
        }

        Debug.Log("Seesawコルーチン終了");

    }

    /// <summary>
    /// やわらかく上下に振る
    /// </summary>
    /// <returns></returns>
    public IEnumerator Hammock()
    {
        // Same ramp and return as Blanco, with a slower sine (Time.time * 1 instead of 1.5), so
        // each swing takes longer.
        GameObject _seat = belongPockle.transform.parent.gameObject.transform.parent.gameObject;
        float _X = _seat.transform.localEulerAngles.x;
        Vector3 _angle = _seat.transform.localEulerAngles;
        float timer = 0;
        while (belongPockle != null)
        {
            if (timer <= 1)
            {
                timer += Time.deltaTime / 50;
            }
            // Swings within ±20 degrees about its rest angle of -90, and returns to -90 after the
            // rider leaves.
            _X = -90 + Mathf.Sin(Time.time * 1f) * 20;
            _angle.x = Mathf.LerpAngle(_angle.x, _X, timer);
            _seat.transform.localEulerAngles = _angle;
            yield return null;
        }

        if (this != null)
        {
            timer = 0;
            while (timer < 1)
            {
                timer += Time.deltaTime / 10;
                _angle.x = Mathf.LerpAngle(_angle.x, -90, timer);
                _seat.transform.localEulerAngles = _angle;
                yield return null;
            }
            _seat.transform.localEulerAngles = new Vector3(-90, 0, 0);
        }


        Debug.Log("Hammockコルーチン終了");

    }

    /// <summary>
    /// 中央から外に移動する
    /// </summary>
    /// <returns></returns>
    public IEnumerator Manhole()
    {
        // The moving part is a child named "Rid" under the rider's grandparent; Find returns null
        // if that name is absent, and the next lines then throw.
        GameObject _seat = belongPockle.transform.parent.gameObject.transform.parent.gameObject.transform.Find("Rid").gameObject;
        Vector3 _goldPos = new Vector3(-1, 0.16f, 0);
        float timer = 0;
        while (belongPockle != null)
        {
            if (timer <= 1)
            {
                // Here the weight ramps over about 10 seconds rather than 50, so the slide out to
                // (-1, 0.16, 0) quickens sooner.
                timer += Time.deltaTime / 10;
            }
            _seat.transform.localPosition = Vector3.Lerp(_seat.transform.localPosition, _goldPos, timer);
            yield return null;
        }

        if (this != null)
        {
            timer = 0;
            while (timer < 1)
            {
                timer += Time.deltaTime / 10;
                _seat.transform.localPosition = Vector3.Lerp(_seat.transform.localPosition, Vector3.zero, timer);
                yield return null;
            }
            // Snaps back to the local origin once the rider has left and the ease-in has finished.
            _seat.transform.localPosition = Vector3.zero;
        }


        Debug.Log("Manholeコルーチン終了");

    }

}
