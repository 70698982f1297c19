using System;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A device folder of its own for one test (COM_DEVICE_DIR), plus the settings and waits the
/// transfer tests share.
/// </summary>
internal sealed class TestDevice : IDisposable
{
    public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public TestDevice()
    {
        // Sessions of earlier tests share the temp folder and delete it when finalized.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Directory.CreateDirectory(Path.Combine(Root, "host"));
        Environment.SetEnvironmentVariable("COM_DEVICE_DIR", Root);
    }

    public static string S(int id) => StringResolver.DecodeString(id);

    public string Port(int number) => Directory.CreateDirectory(Path.Combine(Root, number.ToString())).FullName;

    public string WriteFile(string folder, string name, int size)
    {
        byte[] bytes = new byte[size];
        new Random(size).NextBytes(bytes);
        string path = Path.Combine(folder, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    public string HostFile(string name, int size) => WriteFile(Path.Combine(Root, "host"), name, size);

    /// <summary>
    /// The six port settings, as the port settings dialog stores them.
    /// </summary>
    public static void UsePort(string mode, string port, string baud, int parity = -951328832, int dataBits = -951328819, int stopBits = -951328811)
    {
        AppSettings settings = AppSettings.GetInstance();
        settings.SetValue(S(-951329209), mode);
        settings.SetValue(S(-951329196), port);
        settings.SetValue(S(-951329241), baud);
        settings.SetValue(S(-951329228), S(parity));
        settings.SetValue(S(-951329273), S(dataBits));
        settings.SetValue(S(-951329256), S(stopBits));
    }

    public static void UseManualPort(int port) => UsePort(S(-951331677), port.ToString(), "115200");

    /// <summary>
    /// Starts a transfer and returns the state that the session hands its listeners at the end.
    /// </summary>
    public static SessionState Transfer(FileSession session, Action start)
    {
        ManualResetEvent done = new ManualResetEvent(false);
        SessionState result = new SessionState();
        SessionAction listener = state => { result = state; done.Set(); };
        session.AddTransferListener(listener);
        try
        {
            start();
            Assert.True(done.WaitOne(20000), "the transfer did not end");
            return result;
        }
        finally
        {
            session.RemoveTransferListener(listener);
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("COM_DEVICE_DIR", null);
        Directory.Delete(Root, true);
    }
}
