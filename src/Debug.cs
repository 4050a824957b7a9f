/*
 * Passes each call on to UnityEngine.Debug with the same arguments. One static flag, SquelchLogs,
 * decides whether the Log and LogWarning families go out. Errors, exceptions, assertions, Break
 * and DrawLine ignore it. Code in the Belretec namespaces that writes Debug reaches this class
 * instead of the engine's.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Belretec
{
    /// <summary>
    /// The game's log: hands every call on to the engine's Debug. While SquelchLogs is set, plain
    /// logs and warnings are dropped; errors, asserts and exceptions still go out.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Static and shared by every caller; it is false until set, so by default everything is
        /// passed on.
        /// </summary>
        public static bool SquelchLogs { get; set; }

        public static void Log(object message)
        {
            if (!SquelchLogs) UnityEngine.Debug.Log(message);
        }

        public static void Log(object message, Object context)
        {
            if (!SquelchLogs) UnityEngine.Debug.Log(message, context);
        }

        /// <summary>
        /// Format variants are dropped too when squelched, so the format arguments are not
        /// formatted.
        /// </summary>
        public static void LogFormat(string format, params object[] args)
        {
            if (!SquelchLogs) UnityEngine.Debug.LogFormat(format, args);
        }

        public static void LogWarning(object message)
        {
            // Warnings are silenced with plain logs, not with errors.
            if (!SquelchLogs) UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarning(object message, Object context)
        {
            if (!SquelchLogs) UnityEngine.Debug.LogWarning(message, context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            if (!SquelchLogs) UnityEngine.Debug.LogWarningFormat(format, args);
        }

        public static void LogError(object message)
        {
            // No SquelchLogs check: errors always reach the engine's log.
            UnityEngine.Debug.LogError(message);
        }

        public static void LogError(object message, Object context)
        {
            UnityEngine.Debug.LogError(message, context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(context, format, args);
        }

        public static void LogException(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

        public static void LogAssertion(object message)
        {
            UnityEngine.Debug.LogAssertion(message);
        }

        public static void Assert(bool condition)
        {
            // Asserts are passed on whatever SquelchLogs holds.
            UnityEngine.Debug.Assert(condition);
        }

        public static void Assert(bool condition, object message)
        {
            UnityEngine.Debug.Assert(condition, message);
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            UnityEngine.Debug.AssertFormat(condition, format, args);
        }

        public static void Break()
        {
            UnityEngine.Debug.Break();
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
            // Passed through unchanged, with the duration defaulting to 0.
            UnityEngine.Debug.DrawLine(start, end, color, duration);
        }
    }
}
