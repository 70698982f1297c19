/*
 * A menu strip whose colours can be changed at run time. The constructor installs a professional
 * renderer built on a MenuColorTable. Each colour has a getter and setter pair that reads or
 * writes a field of ColorPalette rather than this control. So a value set through one AppMenuStrip
 * is the value any other reader of ColorPalette sees. The setters do not repaint the strip.
 */
using System.Drawing;
using System.Windows.Forms;

#region MENU

/// <summary>
/// 색상을 직접 지정하는 메뉴
/// </summary>
internal sealed class AppMenuStrip : MenuStrip {
    #region Constructor

    /// <summary>
    /// Runs the designer setup first, then replaces the default renderer with one that draws from
    /// the custom colour table.
    /// </summary>
    public AppMenuStrip() : base() {
        // Initialize...
        this.InitializeComponent();

        // RenderMode must be set before Renderer: in Windows Forms, setting RenderMode to
        // Professional installs a fresh default renderer, which would discard the custom colour
        // table if done afterwards.
        base.RenderMode = ToolStripRenderMode.Professional;
        // Assigning a Renderer switches RenderMode to Custom, so the custom colour table is what
        // the strip draws with.
        base.Renderer = new ToolStripProfessionalRenderer(new MenuColorTable());
    }
    #endregion

    #region API

    /// <summary>
    /// Each getter returns the shared palette value, not a copy held by this instance.
    /// </summary>
    public Color TextColor() {
        return ColorPalette.TextColor;
    }

    /// <summary>
    /// This is the only setter that also updates the control itself: ForeColor changes at once,
    /// while the other colours are only stored in the palette.
    /// </summary>
    public void TextColor(Color color) {
        ColorPalette.TextColor = color;
        base.ForeColor = color;
    }

    public Color MenuBackColor() {
        return ColorPalette.MenuBackColor;
    }

    public void MenuBackColor(Color color) {
        ColorPalette.MenuBackColor = color;
    }

    public Color MenuBorderColor() {
        return ColorPalette.MenuBorderColor;
    }

    public void MenuBorderColor(Color color) {
        ColorPalette.MenuBorderColor = color;
    }

    public Color SelectedBackColor() {
        return ColorPalette.SelectedBackColor;
    }

    public void SelectedBackColor(Color color) {
        ColorPalette.SelectedBackColor = color;
    }

    public Color SelectedBorderColor() {
        return ColorPalette.SelectedBorderColor;
    }

    public void SelectedBorderColor(Color color) {
        ColorPalette.SelectedBorderColor = color;
    }

    public Color PressedBackColor() {
        return ColorPalette.PressedBackColor;
    }

    public void PressedBackColor(Color color) {
        ColorPalette.PressedBackColor = color;
    }

    public Color PressedBorderColor() {
        return ColorPalette.PressedBorderColor;
    }

    public void PressedBorderColor(Color color) {
        ColorPalette.PressedBorderColor = color;
    }

    public Color CheckedBackColor() {
        return ColorPalette.CheckedBackColor;
    }

    public void CheckedBackColor(Color color) {
        ColorPalette.CheckedBackColor = color;
    }

    public Color CheckedBorderColor() {
        return ColorPalette.CheckedBorderColor;
    }

    public void CheckedBorderColor(Color color) {
        ColorPalette.CheckedBorderColor = color;
    }

    public Color SeparatorColor() {
        return ColorPalette.SeparatorColor;
    }

    public void SeparatorColor(Color color) {
        ColorPalette.SeparatorColor = color;
    }

    public Color ImageBackColor() {
        return ColorPalette.ImageBackColor;
    }

    public void ImageBackColor(Color color) {
        ColorPalette.ImageBackColor = color;
    }

    public Color DropDownBackColor() {
        return ColorPalette.DropDownBackColor;
    }

    public void DropDownBackColor(Color color) {
        ColorPalette.DropDownBackColor = color;
    }

    public Color DropDownBorderColor() {
        return ColorPalette.DropDownBorderColor;
    }

    public void DropDownBorderColor(Color color) {
        ColorPalette.DropDownBorderColor = color;
    }

    public Color GripColor() {
        return ColorPalette.GripColor;
    }

    public void GripColor(Color color) {
        ColorPalette.GripColor = color;
    }

    #endregion
    #region Designer

    /// <summary>
    /// Holds components created by the designer. It stays null until InitializeComponent runs.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Components are released only on an explicit Dispose (disposing true). The base class always
    /// gets to release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion
}

#endregion
