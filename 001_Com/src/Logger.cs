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
}
