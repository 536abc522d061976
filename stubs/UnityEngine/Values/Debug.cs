// Stand-in for Unity's Debug (UnityEngine), members the game calls only; writes to standard error.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        // Each written line, for the stand-ins that show the log (RuntimeLogWindow).
        internal static event Action<string> LineWritten;

        public static void Log(object message)
        {
            Write("[Log]", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("[Log]", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogWarning(object message)
        {
            Write("[Warning]", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("[Warning]", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogError(object message)
        {
            Write("[Error]", message);
        }

        /// <summary>
        /// The context is dropped; Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            Write("[Error]", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("[Error]", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception]", exception == null ? null : exception.ToString());
        }

        /// <summary>
        /// Draws nothing; Unity draws such lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        /// <summary>
        /// Does nothing; Unity pauses the editor here.
        /// </summary>
        public static void Break()
        {
        }

        // One line per message: line breaks inside the message are shown as " | ".
        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
            text = text.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
            Console.Error.WriteLine(prefix + " " + text);
            LineWritten?.Invoke(prefix + " " + text);
        }
    }
}
