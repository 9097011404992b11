/*
 * Declares inspector attributes that only store the values passed to them, for property drawers to
 * read.
 */
namespace UnityEngine.PostProcessing
{
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;

        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        public bool dirty;

        public GetSetAttribute (string name)
        {
            this.name = name;
        }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute (float min)
        {
            this.min = min;
        }
    }

    public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// Holds a method name exactly as given; nothing in this class calls it.
        /// </summary>
        public readonly string method;

        public TrackballAttribute (string method)
        {
            this.method = method;
        }
    }

    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
        public TrackballGroupAttribute () {}
    }
}
