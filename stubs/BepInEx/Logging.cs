// Stand-in for BepInEx (the mod loader), not the real thing: log sources.
using System;

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        None,
        Fatal,
        Error,
        Warning,
        Message,
        Info,
        Debug
    }

    public class ManualLogSource
    {
        // STAND-IN ONLY: where every logged line goes (level, source, text); the host may replace it. By default it
        // writes e.g. "[Info   :ValSeeker] text" to the console.
        public static Action<LogLevel, string, string> Listener = (level, source, text) =>
            System.Console.WriteLine("[" + level.ToString().PadRight(7) + ":" + source + "] " + text);

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void Log(LogLevel level, object data)
        {
            Listener?.Invoke(level, SourceName, data?.ToString() ?? "null");
        }

        public void LogDebug(object data) => Log(LogLevel.Debug, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
    }
}
