/*
 * Settings whose string values live in memory in Values and are stored as one XML file with an
 * element per key. A constructor fixes the folder and file name and loads the file at once. Load
 * overlays saved values on existing keys only. Save writes every key, but only when the change
 * flag is set. Flush saves when the separate dirty flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// XML 파일에 저장되는 설정
/// </summary>
internal abstract class XmlSettingsStore : SettingsBase {
    private readonly string folderPath;
    private readonly string fileName;
    /// <summary>
    /// Kept apart from the base class's changed state. Flush saves only when this is set, and Save
    /// then also requires HasChanged.
    /// </summary>
    private bool isDirty;

    #region Construction

    /// <summary>
    /// Both parts must be non-empty. Loading happens inside the constructor, so Values must be
    /// ready before it runs.
    /// </summary>
    protected XmlSettingsStore(string folderPath, string fileName) {
        if (string.IsNullOrEmpty(folderPath) || string.IsNullOrEmpty(fileName)) {
            throw new Exception(StringResolver.DecodeString(-951332745));
        }
        this.folderPath = folderPath;
        this.fileName = fileName;
        Load(false);
    }

    /// <summary>
    /// The folder is a fixed subfolder of the user's application data, then name. With reset true,
    /// that whole folder is deleted recursively before loading, so defaults are what remain.
    /// </summary>
    protected XmlSettingsStore(string name, bool reset) {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        path = Path.Combine(path, StringResolver.DecodeString(-951332773));
        if (string.IsNullOrEmpty(name)) {
            throw new Exception(StringResolver.DecodeString(-951332823));
        }
        path = Path.Combine(path, name);
        if (reset && Directory.Exists(path)) {
            Directory.Delete(path, true);
        }
        this.folderPath = path;
        // Every store built this way uses the same file name, so only name tells their files
        // apart.
        this.fileName = StringResolver.DecodeString(-951332857);
        Load(false);
    }

    #endregion
    #region Implementation

    private string GetFilePath() {
        return Path.Combine(folderPath, fileName);
    }

    public bool IsDirty() {
        return isDirty;
    }

    public void SetDirty(bool dirty) {
        isDirty = dirty;
    }

    /// <summary>
    /// Hook applied to each value during Save. Whatever it returns is written to the file and also
    /// stored back in Values.
    /// </summary>
    protected virtual string TransformValue(string key, string value) {
        return value;
    }

    public string CombinePath(string name) {
        return Path.Combine(folderPath, name);
    }

    /// <summary>
    /// 설정 파일 읽기
    /// </summary>
    /// <param name="resetDefaults">true이면 읽기 전에 기본값으로 초기화</param>
    public void Load(bool resetDefaults) {
        // A reset restores each existing key to its default from GetDefaultValue. No keys are added
        // or removed.
        if (resetDefaults) {
            // The keys are copied first, because setting an entry while enumerating Values.Keys
            // would invalidate the enumerator.
            List<string> keys = new List<string>(Values.Keys);
            foreach (string key in keys) {
                Values[key] = GetDefaultValue(key);
            }
        }

        string filePath = GetFilePath();
        // With no file, current values stay as they are and the changed flag is left untouched.
        if (!File.Exists(filePath)) {
            return;
        }

        XDocument document = XDocument.Load(filePath);
        // Elements whose names are not already keys are ignored, so the file can never add keys.
        // The element's text replaces the value.
        foreach (XElement element in document.Root.Elements()) {
            string key = element.Name.LocalName;
            if (Values.ContainsKey(key)) {
                Values[key] = element.Value;
            }
        }
        // Values just read match the file, so they count as unchanged.
        SetChanged(false);
    }

    /// <summary>
    /// 변경된 설정을 파일로 저장
    /// </summary>
    public void Save() {
        // Nothing is written unless something has changed.
        if (!HasChanged()) {
            return;
        }

        string filePath = GetFilePath();
        // Declared outside the try so the error message can name the key and value being processed
        // when a failure occurred.
        string value = null;
        string currentKey = null;
        try {
            Directory.CreateDirectory(folderPath);
            XDocument document = new XDocument();
            XElement root = new XElement(StringResolver.DecodeString(-951329101));
            document.Add(root);

            // Keys are copied for the same reason as in Load: values may be written back while
            // iterating.
            List<string> keys = new List<string>(Values.Keys);
            foreach (string key in keys) {
                currentKey = key;
                string original = Values[key];
                value = TransformValue(key, original);
                if (value != original) {
                    Values[key] = value;
                }
                root.Add(new XElement(key, value));
            }

            document.Save(filePath);
            // The flag is cleared only after the file is written successfully.
            SetChanged(false);
        } catch (Exception ex) {
            // A placeholder replaces a null key or value so the message can always be built.
            if (value == null) {
                value = StringResolver.DecodeString(-951332842);
            }
            if (currentKey == null) {
                currentKey = StringResolver.DecodeString(-951332842);
            }
            // The new exception's message is the original message plus the folder, file path, key
            // and value.
            string message = ex.Message + StringResolver.DecodeString(-951332381);
            message += StringResolver.DecodeString(-951332372);
            message = message + StringResolver.DecodeString(-951332403) + folderPath + StringResolver.DecodeString(-951332386);
            message = message + StringResolver.DecodeString(-951332440) + filePath + StringResolver.DecodeString(-951332386);
            message = message + StringResolver.DecodeString(-951332422) + currentKey + StringResolver.DecodeString(-951332386);
            message = message + StringResolver.DecodeString(-951332464) + value + StringResolver.DecodeString(-951332386);
            throw new Exception(message);
        }
    }

    /// <summary>
    /// The base class flushes first, then the file is saved if the dirty flag is set.
    /// </summary>
    protected override void Flush() {
        base.Flush();
        if (IsDirty()) {
            Save();
        }
    }

    #endregion
}
