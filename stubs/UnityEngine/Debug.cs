// Stand-in for UnityEngine.Debug, Application, Screen and UnityException: log lines go to standard
// output and to Application.logMessageReceived(Threaded), as Unity's do.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Debug calls print to standard output and raise both log events, ignoring the context object
    /// that Unity uses to select an object from the console.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { Android = 11 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.WriteLine(prefix + text);
            Application.Publish(text, stackTrace ?? string.Empty, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static bool isPlaying => true;
        /// <summary>
        /// Always Android here; Unity reports the running platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        internal static void Publish(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        /// <summary>Ends the player loop at the end of the frame, as the host's quit does.</summary>
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
