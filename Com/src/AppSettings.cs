/*
 * Application settings held in an XML file under the user's application data folder. GetInstance
 * returns one instance shared by the process. InitializeDefaults builds the full key set, and
 * GetDefaultValue supplies each key's starting value.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 응용 프로그램 설정
/// </summary>
internal sealed class AppSettings : XmlSettingsStore {
    /// <summary>
    /// Created when the type is initialised, so every GetInstance call returns this same object.
    /// </summary>
    private static AppSettings instance = new AppSettings();

    /// <summary>
    /// Passing false keeps any existing settings folder, so saved values are loaded rather than
    /// wiped.
    /// </summary>
    public AppSettings() : base(StringResolver.DecodeString(-951329547), false) {
    }

    public static AppSettings GetInstance() {
        return instance;
    }

    /// <summary>
    /// Builds the key set from nine key ids. Dictionary.Add throws if two ids decode to the same
    /// key. Values is then replaced as a whole.
    /// </summary>
    protected override void InitializeDefaults() {
        int[] keyIds = {
            -951329132, -951329182, -951329168, -951329209, -951329196,
            -951329241, -951329228, -951329273, -951329256
        };
        Dictionary<string, string> defaults = new Dictionary<string, string>();
        foreach (int keyId in keyIds) {
            string key = StringResolver.DecodeString(keyId);
            defaults.Add(key, GetDefaultValue(key));
        }
        Values = defaults;
    }

    /// <summary>
    /// Two keys share the desktop folder as their default. Two of the nine keys have no branch here
    /// and get an empty string, as do unknown or null keys.
    /// </summary>
    public override string GetDefaultValue(string key) {
        if (key == null) {
            return string.Empty;
        }
        if (key == StringResolver.DecodeString(-951329182) || key == StringResolver.DecodeString(-951329132)) {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
        if (key == StringResolver.DecodeString(-951329209)) {
            return StringResolver.DecodeString(-951328787);
        }
        if (key == StringResolver.DecodeString(-951329241)) {
            return StringResolver.DecodeString(-951328777);
        }
        if (key == StringResolver.DecodeString(-951329228)) {
            return StringResolver.DecodeString(-951328832);
        }
        if (key == StringResolver.DecodeString(-951329273)) {
            return StringResolver.DecodeString(-951328819);
        }
        if (key == StringResolver.DecodeString(-951329256)) {
            return StringResolver.DecodeString(-951328811);
        }
        return string.Empty;
    }
}
