using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks an internal class that the host's container creates by reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InternalAPIAttribute : Attribute
    {
    }
}
