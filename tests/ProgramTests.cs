/*
 * Checks three program-level behaviours. Controller.Run must open no window for an argument other
 * than the one Main passes. PathInfo.CheckArchive must give distinct results for zips that differ
 * in entry name or text, and null for a non-zip file. Disposing a TempDirectory must not remove a
 * later one of the same name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using VALBERIO.Com;
using Xunit;
using static TestDevice;

public class ProgramTests
{
    [Fact]
    public void AnotherProductNameExitsWithoutAWindow()
    {
        Controller.Run("another product");

        Assert.Empty(Application.OpenForms);
    }

    [Fact]
    public void TheArchiveCheckReadsTheInfoFile()
    {
        using (TestDevice device = new TestDevice())
        {
            // Writes a one-entry zip into this test's device folder, using a random name so calls
            // do not collide.
            string Zip(string entry, string text)
            {
                string path = Path.Combine(device.Root, Path.GetRandomFileName() + ".zip");
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddEntry(entry, text);
                    zip.Save(path);
                }
                return path;
            }

            // The first two zips differ only in the entry's text. The third keeps the expected
            // text under another entry name.
            Assert.Equal(S(-951329101), PathInfo.CheckArchive(Zip(S(-951329087), "x\n- " + S(-951329059))));
            Assert.Equal(S(-951329144), PathInfo.CheckArchive(Zip(S(-951329087), S(-951329152))));
            Assert.Equal(S(-951329072), PathInfo.CheckArchive(Zip("other.txt", S(-951329059))));
            Assert.Null(PathInfo.CheckArchive(device.HostFile("plain.bin", 100)));
        }
    }

    [Fact]
    public void ADisposedTempFolderLeavesTheNextOneOfTheSameName()
    {
        string name = Path.GetRandomFileName();
        // The instance is disposed inside a lambda so no local keeps it alive, and the forced
        // collection below finalizes it while the second folder is in use.
        new Action(() => new TempDirectory(name).Dispose())();
        TempDirectory second = new TempDirectory(name);
        string folder = second.CreateSubFolder();

        GC.Collect();
        GC.WaitForPendingFinalizers();

        Assert.True(Directory.Exists(folder));
        second.Dispose();
    }
}
