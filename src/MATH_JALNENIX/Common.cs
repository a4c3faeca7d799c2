/*
 * Static logging and assertion helpers. With Conditional, a call and the evaluation of its
 * arguments are dropped unless the caller compiles with DEBUG, or with ASSERT for the Assert
 * overloads. Warning overloads log only when the condition is false. Assert overloads throw
 * UnityException when it is false.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace MATH_JALNENIX
{
    public class Common
    {
        [Conditional("DEBUG")]
        public static void Log(object message)
        {
            Debug.Log(message);
        }
        [Conditional("DEBUG")]
        public static void Log(string format, params object[] args)
        {
            // string.Format throws FormatException when the format refers to more arguments than
            // are passed.
            Debug.Log(string.Format(format, args));
        }
        [Conditional("DEBUG")]
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            Debug.LogWarning(message, context);
        }
        [Conditional("DEBUG")]
        public static void LogWarning(UnityEngine.Object context, string format, params object[] args)
        {
            Debug.LogWarning(string.Format(format, args), context);
        }
        /// <summary>
        /// The condition states what should hold; e.g. Warning(x &gt; 0, msg) logs only when x is 0
        /// or less.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message)
        {
            if (!condition)
                Debug.LogWarning(message);
        }
        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message, UnityEngine.Object context)
        {
            if (!condition)
                Debug.LogWarning(message, context);
        }
        [Conditional("DEBUG")]
        public static void Warning(bool condition, UnityEngine.Object context, string format, params object[] args)
        {
            if (!condition)
                Debug.LogWarning(string.Format(format, args), context);
        }
        [Conditional("ASSERT")]
        public static void Assert(bool condition)
        {
            if (!condition)
                throw new UnityException();
        }
        [Conditional("ASSERT")]
        public static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new UnityException(message);
        }
        [Conditional("ASSERT")]
        public static void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
                throw new UnityException(string.Format(format, args));
        }
    }
}
