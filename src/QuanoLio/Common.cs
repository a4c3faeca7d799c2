/*
 * Wraps Unity's logging in static helpers whose calls are removed at compile time unless a symbol
 * is defined: DEBUG for the Log, LogWarning and Warning overloads, and ASSERT for the Assert
 * overloads. The Warning overloads log only when their condition is false, and the Assert
 * overloads throw a UnityException when theirs is false.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace QuanoLio
{

    public class Common
    {
        /// <summary>
        /// With Conditional, call sites drop the whole call, argument evaluation included, when
        /// DEBUG is not defined, so message expressions should not carry side effects.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        [Conditional("DEBUG")]
        public static void Log(string format, params object[] args)
        {
            Debug.Log(string.Format(format, args));
        }

        [Conditional("DEBUG")]
        public static void LogWarning(object message, Object context)
        {
            Debug.LogWarning(message, context);
        }

        [Conditional("DEBUG")]
        public static void LogWarning(Object context, string format, params object[] args)
        {
            Debug.LogWarning(string.Format(format, args), context);
        }

        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message)
        {
            // Logs on a false condition, so Warning(count > 0, "empty") warns only when count is 0
            // or less.
            if (condition == false) Debug.LogWarning(message);
        }

        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message, Object context)
        {
            if (condition == false) Debug.LogWarning(message, context);
        }

        [Conditional("DEBUG")]
        public static void Warning(bool condition, Object context, string format, params object[] args)
        {
            if (condition == false) Debug.LogWarning(string.Format(format, args), context);
        }

        /// <summary>
        /// Controlled by ASSERT, not DEBUG, so asserts can be kept or stripped independently of
        /// logging.
        /// </summary>
        [Conditional("ASSERT")]
        public static void Assert(bool condition)
        {
            if (condition == false) throw new UnityException();
        }

        [Conditional("ASSERT")]
        public static void Assert(bool condition, string message)
        {
            if (condition == false) throw new UnityException(message);
        }

        [Conditional("ASSERT")]
        public static void Assert(bool condition, string format, params object[] args)
        {
            if (condition == false) throw new UnityException(string.Format(format, args));
        }

    }
}
