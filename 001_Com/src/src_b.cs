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

    #endregion
}

[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;

    internal ImageResources() {
    }
}
