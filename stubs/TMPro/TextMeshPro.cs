// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text and TextMeshProUGUI, UI graphics that keep
// their text and style state (text, color, alpha, fontSize). Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36;

        public virtual string text { get => m_text; set { value = value ?? ""; if (m_text == value) return; m_text = value; SetVerticesDirty(); } }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; SetVerticesDirty(); } }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
