/*
 * Drives FileSession end to end against a device folder owned by each test. The scenarios cover
 * opening and saving host files, sending to a numbered port folder and receiving its stored file,
 * cancelling or disposing a waiting download, picking the port from an attached device's
 * description, and refusing unusable settings. The Transfer helper blocks until the session hands
 * its listeners a final state. Tests then check that state, GetState and the files on both sides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using static TestDevice;

public class TransferTests
{
    [Fact]
    public void OpenStoresTheFileAndSaveAsWritesACopyUnderTheNewName()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            string first = device.HostFile("first.bin", 100);
            string file = device.HostFile("fw.bin", 2000);
            session.Open(first);
            // A second Open replaces the first: the session keeps a single copy in a folder of its
            // own.
            session.Open(file);

            Assert.Equal("fw.bin", Path.GetFileName(session.GetFilePath()));
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(session.GetFilePath())));
            // Equal hashes show the copy matches the host file. A missing file hashes to null.
            Assert.Equal(PathInfo.ComputeHash(file), PathInfo.ComputeHash(session.GetFilePath()));
            Assert.Null(PathInfo.ComputeHash(Path.Combine(device.Root, "missing.bin")));

            string copy = Path.Combine(device.Root, "host", "copy.bin");
            session.SaveAs(copy);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
            Assert.Equal("copy.bin", Path.GetFileName(session.GetFilePath()));
            // A file that was opened rather than downloaded does not count as received.
            Assert.False(session.IsFileReceived());
        }
    }

    [Fact]
    public void BurnSendsTheFileToTheDeviceAndCanBeRepeated()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            string port = device.Port(3);
            UseManualPort(3);
            string file = device.HostFile("fw.bin", 5000);
            session.Open(file);

            // Two rounds: the second send must replace the device's file and end in Burning again,
            // so a finished burn does not block another.
            for (int i = 0; i < 2; i++)
            {
                // A null message marks a successful end.
                SessionState state = Transfer(session, session.RequestSend);
                Assert.Null(state.Message);
                Assert.Equal(SessionStatus.Burning, session.GetState());
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(port, "fw.bin")));
            }
        }
    }

    [Fact]
    public void DownloadReceivesTheDevicesFile()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            // The port folder holds the device's stored file. At 3000 bytes it spans several
            // 1024-byte blocks.
            string stored = device.WriteFile(device.Port(3), "dump.img", 3000);
            UseManualPort(3);

            Transfer(session, session.RequestReceive);

            // A finished download ends in Processing, not Burning.
            Assert.Equal(SessionStatus.Processing, session.GetState());
            Assert.True(session.IsFileReceived());
            Assert.Equal("dump.img", Path.GetFileName(session.GetFilePath()));
            Assert.Equal(File.ReadAllBytes(stored), File.ReadAllBytes(session.GetFilePath()));
        }
    }

    [Fact]
    public void CancelEndsADownloadThatWaitsForTheDevice()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            // The port folder is empty, so there is no file to receive and the download keeps
            // waiting until it is cancelled.
            device.Port(3);
            UseManualPort(3);

            SessionState state = Transfer(session, () =>
            {
                session.RequestReceive();
                // After 1.5 s the session should be waiting, which IsRunning confirms before
                // Cancel.
                Thread.Sleep(1500);
                Assert.True(session.IsRunning());
                session.Cancel();
            });

            // Cancel returns to Ready with no message, unlike a failure.
            Assert.Equal(SessionStatus.Ready, session.GetState());
            Assert.Null(state.Message);
        }
    }

    [Fact]
    public void ClosingTheSessionEndsAWaitingDownload()
    {
        using (TestDevice device = new TestDevice())
        {
            device.Port(3);
            UseManualPort(3);
            // Not in a using block, because Dispose is the call being timed.
            FileSession session = new FileSession();
            session.RequestReceive();
            Thread.Sleep(1500);

            Stopwatch watch = Stopwatch.StartNew();
            session.Dispose();

            Assert.False(session.IsRunning());
            // Dispose must end the waiting download instead of hanging, and 10 s bounds that wait.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public void AutomaticModeUsesThePortOfTheAttachedDevice()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            string port = device.Port(4);
            // Automatic mode with an empty port, so the port must come from the attached device.
            UsePort(S(-951328787), string.Empty, "9600");
            string file = device.HostFile("fw.bin", 1500);
            session.Open(file);
            var changes = new System.Collections.Concurrent.BlockingCollection<bool>();
            // A BlockingCollection lets the test wait on presence reports raised on another
            // thread.
            session.PresenceChanged = changes.Add;
            session.StartPresenceWatch();

            string description = Path.Combine(device.Root, "device.txt");
            // One description of two name=value lines. The second is the port token followed by 4,
            // naming the folder created above.
            File.WriteAllLines(description, new[] { S(-951332735) + "=USB " + S(-951332717), S(-951332762) + "=" + S(-951331666) + "4" });
            // Creating the file changes the device folder, and the session must report an attached
            // device within 5 s.
            Assert.True(changes.TryTake(out bool attached, 5000) && attached);
            Transfer(session, session.RequestSend);
            Assert.Equal(SessionStatus.Burning, session.GetState());
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(port, "fw.bin")));

            File.Delete(description);
            // Deleting the description must report detachment. After that, a send throws at once
            // instead of starting a transfer.
            Assert.True(changes.TryTake(out attached, 5000) && !attached);
            Exception error = Assert.Throws<Exception>(() => session.RequestSend());
            Assert.Equal(S(-951330959), error.Message);
        }
    }

    [Theory]
    [InlineData(-951331677, "3", "fast", -951331266)]
    [InlineData(-951331677, "three", "115200", -951330856)]
    public void SettingsThatCannotBeUsedAreRefusedBeforeATransferStarts(int mode, string port, string baud, int message)
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            // Each case breaks one manual setting: first a non-numeric baud rate, then a
            // non-numeric port. Each case has its own message.
            UsePort(S(mode), port, baud);

            Exception error = Assert.Throws<Exception>(() => session.RequestReceive());

            Assert.Equal(S(message), error.Message);
            // The refusal happens before any transfer, so nothing is left running.
            Assert.False(session.IsRunning());
        }
    }

    [Fact]
    public void ManualSettingsReachThePortAndAMissingPortFailsToOpen()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            // Port 9 has no folder, so opening fails. Odd parity, 7 data bits and 2 stop bits are
            // the non-default choices.
            UsePort(S(-951331677), "9", "115200", -951331371, -951331431, -951331504);
            List<string> statuses = new List<string>();
            session.AddStatusListener(statuses.Add);

            SessionState state = Transfer(session, session.RequestReceive);

            Assert.Equal(SessionStatus.Error, session.GetState());
            Assert.Equal(S(-951332174), state.Message);
            // The status that starts with the opening prefix must show the port and each serial
            // setting by its CdrvLibNet enum name.
            string opening = statuses.Find(s => s.StartsWith(S(-951332497)));
            Assert.Contains(S(-951331666) + "9", opening);
            Assert.Contains("ODDPARITY", opening);
            Assert.Contains("BYTE_7", opening);
            Assert.Contains("TWOSTOPBITS", opening);
        }
    }

    [Fact]
    public void BurnWithoutTheStoredFileEndsInError()
    {
        using (TestDevice device = new TestDevice())
        using (FileSession session = new FileSession())
        {
            device.Port(3);
            UseManualPort(3);
            session.Open(device.HostFile("fw.bin", 10));
            // Deletes the session's stored copy, not the host file, so the burn has nothing to
            // send.
            File.Delete(session.GetFilePath());

            SessionState state = Transfer(session, session.RequestSend);

            Assert.Equal(SessionStatus.Error, session.GetState());
            Assert.Equal(S(-951330985), state.Message);
        }
    }
}
