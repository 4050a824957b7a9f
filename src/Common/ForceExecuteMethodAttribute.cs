using System;

namespace Belretec.Common
{
    /// <summary>
    /// Marks a behaviour whose methods run before the others of its scene; a lower order runs
    /// first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ForceExecuteMethodAttribute : Attribute
    {
        public int order;
    }
}
