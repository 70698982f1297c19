internal abstract partial class SettingsBase {
    protected System.Collections.Generic.Dictionary<string,string> Values;
    private bool IsChanged;

    #region Construction

    protected SettingsBase() {
        // The subclass override runs before the subclass constructor body, so it cannot rely on
        // state that body sets.
        InitializeDefaults();
    }

    #endregion
    #region Implementation

    protected abstract void InitializeDefaults();
    public abstract string GetDefaultValue(string key);

    public string GetValue(string key) {
        // A key that was never set throws KeyNotFoundException, because GetDefaultValue is not
        // consulted here.
        return Values[key];
    }

    public void SetValue(string key, string value) {
        Values[key] = value;
        // The form is marked changed even when the new value equals the old one.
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
