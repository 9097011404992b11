// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes the game uses, as
// plain attributes with no effect outside the editor, and SerializedMonoBehaviour. No ReadOnly here:
// the game defines its own global ReadOnlyAttribute.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small = 0, Medium = 22, Large = 31, Gigantic = 62 }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public string Name;
        public int ButtonHeight;
        public ButtonAttribute(string name) { Name = name; }
        public ButtonAttribute(string name, ButtonSizes size) { Name = name; ButtonHeight = (int)size; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public string GroupId;
        public float Width;
        public HorizontalGroupAttribute(string group, float width = 0) { GroupId = group; Width = width; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LabelWidthAttribute : Attribute { public float Width; public LabelWidthAttribute(float width) { Width = width; } }

    [AttributeUsage(AttributeTargets.All)]
    public class LabelTextAttribute : Attribute { public string Text; public LabelTextAttribute(string text) { Text = text; } }

    [AttributeUsage(AttributeTargets.All)]
    public class HideLabelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsStringAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class EnableIfAttribute : Attribute { public string Condition; public EnableIfAttribute(string condition) { Condition = condition; } }

    [AttributeUsage(AttributeTargets.All)]
    public class GUIColorAttribute : Attribute
    {
        public Color Color;
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { Color = new Color(r, g, b, a); }
    }

    /// <summary>A MonoBehaviour whose fields Odin serializes (dictionaries...); here a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }
}
