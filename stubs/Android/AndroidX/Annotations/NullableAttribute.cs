// Stand-in for AndroidX Annotations: marks what may be null.
using System;

namespace AndroidX.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class NullableAttribute : Attribute
    {
    }
}
