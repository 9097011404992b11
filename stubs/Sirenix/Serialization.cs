// Stand-in for Odin Serializer (Sirenix.Serialization): the field attribute that marks a member for
// Odin's serializer; inspector data only.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
