/*
 * Builds a dialog with one labelled row per setting, each row pairing an input with a getter
 * stored under its decoded key. Text rows show the stored text, and choice rows show captions but
 * read and write a parallel array of decoded values. Rows are filled from AppSettings when the
 * form is built, and only the OK click reads every getter back and saves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The six port settings that FileSession.StartSession reads. OK stores them and saves; Cancel
/// changes nothing.
/// </summary>
internal sealed class PortSettingsForm : Form
{
    /// <summary>
    /// Keyed by setting key. Count also places the next row, and a duplicate key makes Add throw.
    /// </summary>
    private readonly Dictionary<string, Func<string>> fields = new Dictionary<string, Func<string>>();

    public PortSettingsForm()
    {
        Text = "Port settings";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(280, 240);

        // Rows stack in call order, 32 pixels apart, so the sixth row starts at y 172 and the
        // buttons at 205 stay clear of it.
        AddChoice("Connection", -951329209, new[] { "Automatic", "Manual" }, new[] { -951328787, -951331677 });
        AddText("Port (manual)", -951329196);
        AddText("Baud rate", -951329241);
        AddChoice("Parity", -951329228, new[] { "None", "Odd", "Even" }, new[] { -951328832, -951331371, -951331362 });
        AddChoice("Data bits", -951329273, new[] { "8", "7" }, new[] { -951328819, -951331431 });
        AddChoice("Stop bits", -951329256, new[] { "1", "2" }, new[] { -951328811, -951331504 });

        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 205) };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(196, 205) };
        // Only OK has a Click handler, so Cancel just sets its DialogResult.
        ok.Click += (sender, e) => SaveSettings();
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    private void AddRow(string caption, string key, Control input, Func<string> value)
    {
        int top = 12 + fields.Count * 32;
        // The label sits 3 px lower so its text lines up with the input's text.
        Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), AutoSize = true });
        input.Location = new Point(120, top);
        input.Width = 148;
        Controls.Add(input);
        fields.Add(key, value);
    }

    private void AddText(string caption, int keyId)
    {
        string key = StringResolver.DecodeString(keyId);
        TextBox box = new TextBox { Text = AppSettings.GetInstance().GetValue(key) };
        // The text is trimmed when saved, not when shown.
        AddRow(caption, key, box, () => box.Text.Trim());
    }

    /// <summary>
    /// The first choice is the default, shown for a stored value that is none of the choices.
    /// </summary>
    private void AddChoice(string caption, int keyId, string[] captions, int[] valueIds)
    {
        string key = StringResolver.DecodeString(keyId);
        string[] values = Array.ConvertAll(valueIds, StringResolver.DecodeString);
        ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        box.Items.AddRange(captions);
        // IndexOf gives -1 for a stored value that is not in the list, and Math.Max turns that
        // into 0. A stored Manual value (-951331677) gives 1.
        box.SelectedIndex = Math.Max(0, Array.IndexOf(values, AppSettings.GetInstance().GetValue(key).Trim()));
        // Returns the decoded value, not the caption. DropDownList lets the user pick only listed
        // items.
        AddRow(caption, key, box, () => values[box.SelectedIndex]);
    }

    private void SaveSettings()
    {
        foreach (KeyValuePair<string, Func<string>> field in fields)
        {
            // Every field is written, changed or not, and then Save runs once.
            AppSettings.GetInstance().SetValue(field.Key, field.Value());
        }
        AppSettings.GetInstance().Save();
    }
}
