/*
 * Checks AppSettings persistence. Saved values must be read back by a fresh instance. A failed
 * save must throw with the settings file's path in its message. PortSettingsForm must show the
 * stored values, save nothing on Cancel and write every field on OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static TestDevice;

public class SettingsTests
{
    [Fact]
    public void ValuesSurviveASave()
    {
        AppSettings settings = AppSettings.GetInstance();
        settings.SetValue(S(-951329168), "/tmp/last.bin");
        settings.SetValue(S(-951329209), S(-951331677));
        settings.Save();

        // A new instance rather than GetInstance, so the values must come from the saved file.
        AppSettings reloaded = new AppSettings();
        Assert.Equal("/tmp/last.bin", reloaded.GetValue(S(-951329168)));
        Assert.Equal(S(-951331677), reloaded.GetValue(S(-951329209)));
    }

    [Fact]
    public void ASaveThatFailsNamesTheSettingsFile()
    {
        AppSettings settings = AppSettings.GetInstance();
        // A value that Save is expected to refuse to write.
        settings.SetValue(S(-951329196), "\u0001");
        try
        {
            Exception error = Assert.Throws<Exception>(() => settings.Save());
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), S(-951332773), S(-951329547), S(-951332857));
            Assert.Contains(S(-951332440) + file + S(-951332386), error.Message);
        }
        finally
        {
            // Replaces the unsavable value on the shared instance so later tests can still save.
            settings.SetValue(S(-951329196), "3");
            settings.Save();
        }
    }

    [Fact]
    public void PortSettingsShowTheStoredValuesAndOkStoresTheChanges()
    {
        // Manual mode, port 5, 9600 baud and the form's third parity value (Even), saved so the
        // form loads them.
        UsePort(S(-951331677), "5", "9600", -951331362);
        AppSettings.GetInstance().Save();

        using (PortSettingsForm form = new PortSettingsForm())
        {
            form.Show();
            ComboBox[] choices = form.Controls.OfType<ComboBox>().ToArray();
            TextBox[] texts = form.Controls.OfType<TextBox>().ToArray();
            // Controls keep their add order, so the choices are connection, parity, data bits and
            // stop bits, and the texts are port and baud.
            Assert.Equal(1, choices[0].SelectedIndex);
            Assert.Equal("5", texts[0].Text);
            Assert.Equal(2, choices[1].SelectedIndex);

            texts[1].Text = "115200";
            // Selects stop bits "2", whose stored value is -951331504.
            choices[3].SelectedIndex = 1;
            ((Button)form.CancelButton).PerformClick();
            Assert.Equal("9600", new AppSettings().GetValue(S(-951329241)));

            ((Button)form.AcceptButton).PerformClick();
        }

        AppSettings reloaded = new AppSettings();
        Assert.Equal("115200", reloaded.GetValue(S(-951329241)));
        Assert.Equal(S(-951331504), reloaded.GetValue(S(-951329256)));
        // Parity was never touched, yet OK writes it back like every other field.
        Assert.Equal(S(-951331362), reloaded.GetValue(S(-951329228)));
    }
}
