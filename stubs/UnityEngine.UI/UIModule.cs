// Stand-in for the engine's UI module types that live in namespace UnityEngine: CanvasGroup, Canvas,
// UIVertex and RectTransformUtility (the screen-to-rect conversion is a real ray/plane test).
using System;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public float scaleFactor = 1;

        /// <summary>Rebuilds the geometry of every active graphic whose vertices are dirty.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var g in FindObjectsOfType<UI.Graphic>()) g.RebuildIfDirty();
        }
    }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0, uv1, uv2, uv3;

        public static UIVertex simpleVert = new UIVertex { normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }

    public static class RectTransformUtility
    {
        /// <summary>Casts the screen point (through cam, or straight into an overlay canvas when cam is
        /// null) onto the rect's plane and gives the hit in the rect's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100), Vector3.forward);
            var normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (t < 0) return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(t));
            return true;
        }
    }
}
