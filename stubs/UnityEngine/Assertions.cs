// Stand-in for the engine's assertions (UnityEngine.Assertions): a failed check throws AssertionException.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition) { IsTrue(condition, null); }

        /// <summary>
        /// A failed check always throws here; Unity by default logs the failure through
        /// Debug.LogAssertion instead.
        /// </summary>
        public static void IsTrue(bool condition, string message) { if (!condition) throw new AssertionException("Value was False", message); }

        public static void IsFalse(bool condition) { IsFalse(condition, null); }

        public static void IsFalse(bool condition, string message) { if (condition) throw new AssertionException("Value was True", message); }

        public static void IsNotNull(object value) { IsNotNull(value, null); }

        public static void IsNotNull(object value, string message)
        {
            var o = value as Object;
            if (value == null || (o is Object && o == null)) throw new AssertionException("Value was Null", message);
        }
    }
}
