// Stand-in for the engine's UI graphics: Graphic, MaskableGraphic, Image, RawImage, Text, the mesh
// modifier hook (IMeshModifier, BaseMeshEffect) and VertexHelper. Graphics keep their state; when
// dirty they rebuild a plain mesh (a quad, or a quad per character for Text) at LateUpdate and pass
// it through the object's mesh modifiers, as the engine does. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] bool verticesDirty = true;
        [NonSerialized] Mesh workerMesh;

        public virtual Color color { get => m_Color; set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>The mesh of the last rebuild (after the mesh modifiers).</summary>
        internal Mesh builtMesh => workerMesh;

        public virtual void SetVerticesDirty() => verticesDirty = true;
        /// <summary>
        /// Only the vertices are marked dirty; Unity's SetAllDirty also marks layout and material
        /// dirty.
        /// </summary>
        public virtual void SetAllDirty() => SetVerticesDirty();
        public virtual void SetNativeSize() { }

        protected override void OnEnable() => SetAllDirty();
        /// <summary>
        /// The mesh is rebuilt in this object's own LateUpdate, not in Unity's canvas update before
        /// rendering, so script order decides what a frame sees.
        /// </summary>
        void LateUpdate() => RebuildIfDirty();

        internal void RebuildIfDirty()
        {
            if (!verticesDirty) return;
            verticesDirty = false;
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (var m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
                vh.FillMesh(workerMesh ?? (workerMesh = new Mesh { name = "UI mesh" }));
            }
        }

        /// <summary>
        /// Without a RectTransform the stub falls back to a 100 by 100 rect centred on the origin;
        /// Unity's graphics always have a RectTransform.
        /// </summary>
        protected Rect GetPixelRect() => rectTransform != null ? rectTransform.rect : new Rect(-50, -50, 100, 100);

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelRect();
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector4(0, 0, 0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector4(0, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector4(1, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector4(1, 0, 0, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1;
        public bool fillClockwise = true;
        public int fillOrigin;
        public bool preserveAspect;

        public Sprite sprite { get => m_Sprite; set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>
        /// These only mark the mesh dirty: Image still builds Graphic's plain quad, where Unity's
        /// Image builds sliced, tiled or filled geometry.
        /// </summary>
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : null;

        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            // The sprite's pixel size is used as is; Unity divides it by the image's pixels per
            // unit.
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set { if (ReferenceEquals(m_Texture, value)) return; m_Texture = value; SetAllDirty(); } }
        /// <summary>
        /// The UV rect only marks the mesh dirty; the quad keeps UVs 0 to 1, whereas Unity's
        /// RawImage maps it to this rect.
        /// </summary>
        public Rect uvRect { get => m_UVRect; set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetVerticesDirty(); } }
        public float lineSpacing { get => m_LineSpacing; set { m_LineSpacing = value; SetVerticesDirty(); } }

        /// <summary>Plain layout from the rect's top-left: one quad per character (a line break takes
        /// none), full-width characters a font size wide, others half.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelRect();
            float x = r.xMin, y = r.yMax, size = m_FontSize;
            foreach (var ch in m_Text)
            {
                if (ch == '\n') { x = r.xMin; y -= size * m_LineSpacing; continue; }
                // No font is read: at fontSize 14 "ab" gives two quads 7 wide and any character
                // above 0x7F one 14 wide, with no wrapping or alignment.
                float w = ch > 0x7F ? size : size * 0.5f;
                int i = vh.currentVertCount;
                vh.AddVert(new Vector3(x, y - size), color, new Vector4(0, 0, 0, 0));
                vh.AddVert(new Vector3(x, y), color, new Vector4(0, 1, 0, 0));
                vh.AddVert(new Vector3(x + w, y), color, new Vector4(1, 1, 0, 0));
                vh.AddVert(new Vector3(x + w, y - size), color, new Vector4(1, 0, 0, 0));
                vh.AddTriangle(i, i + 1, i + 2);
                vh.AddTriangle(i + 2, i + 3, i);
                x += w;
            }
        }
    }

    public interface IMeshModifier
    {
        [Obsolete("use ModifyMesh(VertexHelper verts) instead")]
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic => GetComponent<Graphic>();
        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }
        public virtual void ModifyMesh(Mesh mesh) { }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>A vertex and index list, as a graphic's mesh is built.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public VertexHelper() { }
        public VertexHelper(Mesh m)
        {
            for (int i = 0; i < m.vertices.Length; i++)
            {
                var v = UIVertex.simpleVert;
                v.position = m.vertices[i];
                if (i < m.colors.Length) v.color = m.colors[i];
                if (i < m.uv.Length) v.uv0 = m.uv[i];
                verts.Add(v);
            }
            indices.AddRange(m.triangles);
        }

        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;

        public void Clear() { verts.Clear(); indices.Clear(); }
        public void Dispose() => Clear();

        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) { var v = UIVertex.simpleVert; v.position = position; v.color = color; v.uv0 = uv0; verts.Add(v); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }

        public void AddUIVertexQuad(UIVertex[] verts4)
        {
            int start = verts.Count;
            for (int i = 0; i < 4; i++) verts.Add(verts4[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void AddUIVertexStream(List<UIVertex> vertices, List<int> newIndices)
        {
            int start = verts.Count;
            verts.AddRange(vertices);
            if (newIndices != null) foreach (var i in newIndices) indices.Add(start + i);
        }

        /// <summary>Adds vertices that are already a triangle list (three per triangle).</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> vertices)
        {
            int start = verts.Count;
            verts.AddRange(vertices);
            for (int i = 0; i < vertices.Count; i++) indices.Add(start + i);
        }

        /// <summary>The triangles as a flat vertex list (three vertices per triangle).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in indices) stream.Add(verts[i]);
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            if (verts.Count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
            // Only positions, colors and the first UV set are copied; Unity's FillMesh also fills
            // normals, tangents and the other UV sets.
            mesh.vertices = verts.ConvertAll(v => v.position).ToArray();
            mesh.colors = verts.ConvertAll(v => (Color)v.color).ToArray();
            mesh.uv = verts.ConvertAll(v => new Vector2(v.uv0.x, v.uv0.y)).ToArray();
            mesh.triangles = indices.ToArray();
        }
    }
}
