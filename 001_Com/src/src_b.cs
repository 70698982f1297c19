using System.Diagnostics;

internal abstract partial class SettingsBase {
    protected System.Collections.Generic.Dictionary<string,string> Values;
    private bool IsChanged;

    #region Construction

    protected SettingsBase() {
        InitializeDefaults();
    }

    #endregion
    #region Implementation

    protected abstract void InitializeDefaults();
    public abstract string ResolvePath(string key);

    public string GetValue(string key) {
        return Values[key];
    }

    public void SetValue(string key, string value) {
        Values[key] = value;
        SetChanged(true);
    }

    public bool HasChanged() {
        return IsChanged;
    }

    public void SetChanged(bool changed) {
        IsChanged = changed;
    }

    protected virtual void Flush() {
    }

    #endregion
}

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;

    internal ImageResources() {
    }

    private static System.Resources.ResourceManager ResourceManager() {
        if (resourceMan == null) {
            resourceMan = new System.Resources.ResourceManager("ImageResources", typeof(ImageResources).Assembly);
        }
        return resourceMan;
    }

    private static System.Drawing.Bitmap GetImage(string name) {
        return (System.Drawing.Bitmap)ResourceManager().GetObject(name, resourceCulture);
    }

    internal static System.Drawing.Bitmap ButtonTop() { return GetImage("ButtonTop"); }
    internal static System.Drawing.Bitmap ButtonTopActive() { return GetImage("ButtonTopActive"); }
    internal static System.Drawing.Bitmap Logo() { return GetImage("Logo"); }
    internal static System.Drawing.Bitmap LogBackground() { return GetImage("LogBackground"); }
    internal static System.Drawing.Bitmap BurnButton() { return GetImage("BurnButton"); }
    internal static System.Drawing.Bitmap BurnButtonHover() { return GetImage("BurnButtonHover"); }
    internal static System.Drawing.Bitmap DownloadButton() { return GetImage("DownloadButton"); }
    internal static System.Drawing.Bitmap DownloadButtonHover() { return GetImage("DownloadButtonHover"); }
}
