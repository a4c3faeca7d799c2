using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Assertions;

namespace IxtaNix
{
    /// <summary>
    /// Other common utilities are here.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Calls to this method, including evaluation of the message argument, are removed entirely
        /// unless the DEBUG symbol is defined at the call site.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }
        
        /// <summary>
        /// The format string is applied only in DEBUG builds, so a malformed format throws only
        /// there.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(string format, params object[] args)
        {
            UnityEngine.Debug.Log(string.Format(format, args));
        }

        /// <summary>
        /// Controls to display warning in editor with the specified message and context.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="context">Context.</param>
        [Conditional("DEBUG")]
        public static void LogWarning(object message, UnityEngine.Object context)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }

        /// <summary>
        /// Context-first overload so the params array can follow the format string.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogWarning(UnityEngine.Object context, string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(string.Format(format, args), context);
        }

        /// <summary>
        /// Controls to display warning in editor with the specified message.
        /// </summary>
        /// <param name="condition">Condition.</param>
        /// <param name="message">Message.</param>
        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message)
        {
            // Logs only when the condition is false, mirroring assert semantics without throwing.
            if (!condition)
            {
                UnityEngine.Debug.LogWarning(message);
            }
        }

        /// <summary>
        /// Controls to display warning in editor with the specified message and context.
        /// </summary>
        /// <param name="condition">Condition.</param>
        /// <param name="message">Message.</param>
        /// <param name="context">Context.</param>
        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message, UnityEngine.Object context)
        {
            if (!condition)
            {
                UnityEngine.Debug.LogWarning(message, context);
            }
        }

        /// <summary>
        /// The message is formatted only when the condition fails, so args cost nothing on success
        /// beyond building the array.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Warning(bool condition, UnityEngine.Object context, string format, params object[] args)
        {
            if (!condition)
            {
                UnityEngine.Debug.LogWarning(string.Format(format, args), context);
            }
        }

        /// <summary>
        /// Throw an UnityException if the condition fail.
        /// </summary>
        /// <param name="condition">Condition.</param>
        [Conditional("ASSERT")]
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new UnityException();
            }
        }

        /// <summary>
        /// Throw an UnityException with the specified message if the condition fail.
        /// </summary>
        /// <param name="condition">Condition.</param>
        /// <param name="message">Message.</param>
        [Conditional("ASSERT")]
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new UnityException(message);
            }
        }

        /// <summary>
        /// Compiled out unless ASSERT is defined, which is a different symbol from DEBUG, so
        /// warnings and asserts can be toggled independently.
        /// </summary>
        [Conditional("ASSERT")]
        public static void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                throw new UnityException(string.Format(format, args));
            }
        }
    }
}
