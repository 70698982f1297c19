/*
 * Checks which Windows version readings make the COM driver step try to register drivers, by
 * rewriting HKLM's CurrentVersion key around each call. A registering case shows up through its
 * failure: the message starts with "Missing installation file" and the icon becomes Error. A
 * skipped case leaves both ref arguments as passed. The cases expect registration for 6.1 and for
 * 6.3 without a major number, but not when the product name or CurrentMajorVersionNumber marks
 * Windows 10 or later.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class InstallerTests
{
    private const string KeyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
    private static readonly RegistryKey LocalMachine = Microsoft.Win32.Registry.LocalMachine;

    /// <summary>
    /// Runs the driver step against Mono's registry with the given values (no key at all when
    /// product is null), then puts the key back as it was.
    /// </summary>
    [Theory]
    [InlineData(null, null, null, false)]
    [InlineData("Windows 10 Pro", "6.3", null, false)]
    [InlineData("Windows 7 Professional", "6.1", null, true)]
    [InlineData("Windows Server 2016 Standard", "6.3", 10, false)]
    [InlineData("Windows 8.1", "6.3", null, true)]
    public void TheDriversAreRegisteredOnlyBeforeWindows10(string product, string version, int? majorNumber, bool registers)
    {
        // Null records that the key was absent, so the finally block leaves it deleted rather than
        // recreating an empty key.
        Dictionary<string, object> saved = null;
        using (RegistryKey existing = LocalMachine.OpenSubKey(KeyPath))
        {
            if (existing != null)
            {
                saved = new Dictionary<string, object>();
                foreach (string name in existing.GetValueNames())
                    saved[name] = existing.GetValue(name);
            }
        }
        // The key is cleared first so that values from the machine or an earlier case, such as
        // CurrentMajorVersionNumber, cannot leak in. Passing false keeps a missing key from
        // throwing.
        LocalMachine.DeleteSubKeyTree(KeyPath, false);
        try
        {
            if (product != null)
            {
                using (RegistryKey key = LocalMachine.CreateSubKey(KeyPath))
                {
                    key.SetValue("ProductName", product);
                    key.SetValue("CurrentVersion", version);
                    if (majorNumber != null)
                        key.SetValue("CurrentMajorVersionNumber", majorNumber.Value, RegistryValueKind.DWord);
                }
            }
            string msg = null;
            // Information acts as a marker, and a case that does not register must leave it
            // unchanged.
            MessageBoxIcon icon = MessageBoxIcon.Information;

            TUInstall.InstallComDriver.Run(ref msg, ref icon);

            if (registers)
            {
                Assert.StartsWith("Missing installation file", msg);
                Assert.Equal(MessageBoxIcon.Error, icon);
            }
            else
            {
                Assert.Null(msg);
                Assert.Equal(MessageBoxIcon.Information, icon);
            }
        }
        finally
        {
            LocalMachine.DeleteSubKeyTree(KeyPath, false);
            if (saved != null)
            {
                using (RegistryKey key = LocalMachine.CreateSubKey(KeyPath))
                {
                    foreach (KeyValuePair<string, object> value in saved)
                        key.SetValue(value.Key, value.Value);
                }
            }
        }
    }
}
