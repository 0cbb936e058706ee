using System.Diagnostics;

namespace ObvaTro
{
    /// <summary>
    /// Log calls that compile away, arguments and all, in a build without DEBUG. In a DEBUG build they
    /// go to UnityEngine.Debug.
    /// </summary>
    public static class DebugEmpty
    {
        [Conditional("DEBUG")]
        public static void Log(object message) { UnityEngine.Debug.Log(message); }

        [Conditional("DEBUG")]
        public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }

        [Conditional("DEBUG")]
        public static void LogError(object message) { UnityEngine.Debug.LogError(message); }

        [Conditional("DEBUG")]
        public static void LogFormat(string format, params object[] args) { UnityEngine.Debug.Log(Format(format, args)); }

        [Conditional("DEBUG")]
        public static void LogWarningFormat(string format, params object[] args) { UnityEngine.Debug.LogWarning(Format(format, args)); }

        [Conditional("DEBUG")]
        public static void LogErrorFormat(string format, params object[] args) { UnityEngine.Debug.LogError(Format(format, args)); }

        /// <summary>
        /// Without arguments the text is logged as it is, so a message holding braces (an
        /// exception's Message) does not throw where the empty build would not.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
