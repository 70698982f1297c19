using System;
using System.IO;
using System.Threading;

/// <summary>
/// 디버그에 필요한 유틸리티 모음
/// </summary>
internal static class Logger {
    private static string applicationName;
    private static System.Collections.Queue loggerQueue;
    private static bool isLoggerThreadRunning;
    /// <summary>
    /// Lock object is created inline, so it exists before any static member uses it.
    /// </summary>
    private static object loggerThreadLockObject = new object();

    /// <summary>
    /// Queues the line; one background thread, started by the first call, appends the queued lines
    /// to the log file, named after the application, in the temp folder.
    /// </summary>
    public static void Write(string message) {
        lock (loggerThreadLockObject) {
            if (!isLoggerThreadRunning) {
                applicationName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                loggerQueue = new System.Collections.Queue();
                Thread thread = new Thread(WriteQueuedLines);
                thread.IsBackground = true;
                thread.Start();
                isLoggerThreadRunning = true;
            }
            loggerQueue.Enqueue(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message);
            Monitor.Pulse(loggerThreadLockObject);
        }
    }

    private static void WriteQueuedLines() {
        string logPath = Path.Combine(Path.GetTempPath(), applicationName + ".log");
        while (true) {
            object[] lines;
            lock (loggerThreadLockObject) {
                while (loggerQueue.Count == 0) {
                    Monitor.Wait(loggerThreadLockObject);
                }
                lines = loggerQueue.ToArray();
                loggerQueue.Clear();
            }
            try {
                File.AppendAllLines(logPath, Array.ConvertAll(lines, line => (string)line));
            } catch {
            }
        }
    }
}
