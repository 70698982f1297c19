using System.Drawing;
using System.Windows.Forms;

#region MENU

/// <summary>
/// 색상을 직접 지정하는 메뉴
/// </summary>
internal sealed class AppMenuStrip : MenuStrip {
    #region Constructor

    public AppMenuStrip() : base() {
        // Initialize...
        this.InitializeComponent();

        // Professional mode is set first; assigning a renderer right after replaces the built-in
        // one with this color table.
        base.RenderMode = ToolStripRenderMode.Professional;
        base.Renderer = new ToolStripProfessionalRenderer(new MenuColorTable());
    }
    #endregion

    #region API

    /// <summary>
    /// Colors use get/set method pairs, not properties, and each pair maps to one ColorPalette
    /// entry.
    /// </summary>
    public Color TextColor() {
        return ColorPalette.Swatch14;
    }

    /// <summary>
    /// Unlike the other setters, this one also sets ForeColor on the strip.
    /// </summary>
    public void TextColor(Color color) {
        ColorPalette.Swatch14 = color;
        base.ForeColor = color;
    }

    public Color MenuBackColor() {
        return ColorPalette.Swatch01;
    }

    public void MenuBackColor(Color color) {
        // This only changes ColorPalette; nothing here makes the strip repaint.
        ColorPalette.Swatch01 = color;
    }

    public Color MenuBorderColor() {
        return ColorPalette.Swatch02;
    }

    public void MenuBorderColor(Color color) {
        ColorPalette.Swatch02 = color;
    }

    public Color SelectedBackColor() {
        return ColorPalette.Swatch03;
    }

    public void SelectedBackColor(Color color) {
        ColorPalette.Swatch03 = color;
    }

    public Color SelectedBorderColor() {
        return ColorPalette.Swatch04;
    }

    public void SelectedBorderColor(Color color) {
        ColorPalette.Swatch04 = color;
    }

    public Color PressedBackColor() {
        return ColorPalette.Swatch05;
    }

    public void PressedBackColor(Color color) {
        ColorPalette.Swatch05 = color;
    }

    public Color PressedBorderColor() {
        return ColorPalette.Swatch06;
    }

    public void PressedBorderColor(Color color) {
        ColorPalette.Swatch06 = color;
    }

    public Color CheckedBackColor() {
        return ColorPalette.Swatch07;
    }

    public void CheckedBackColor(Color color) {
        ColorPalette.Swatch07 = color;
    }

    public Color CheckedBorderColor() {
        return ColorPalette.Swatch08;
    }

    public void CheckedBorderColor(Color color) {
        ColorPalette.Swatch08 = color;
    }

    public Color SeparatorColor() {
        return ColorPalette.Swatch09;
    }

    public void SeparatorColor(Color color) {
        ColorPalette.Swatch09 = color;
    }

    public Color ImageBackColor() {
        return ColorPalette.Swatch10;
    }

    public void ImageBackColor(Color color) {
        ColorPalette.Swatch10 = color;
    }

    public Color DropDownBackColor() {
        return ColorPalette.Swatch11;
    }

    public void DropDownBackColor(Color color) {
        ColorPalette.Swatch11 = color;
    }

    public Color DropDownBorderColor() {
        return ColorPalette.Swatch12;
    }

    public void DropDownBorderColor(Color color) {
        ColorPalette.Swatch12 = color;
    }

    public Color GripColor() {
        return ColorPalette.Swatch13;
    }

    public void GripColor(Color color) {
        ColorPalette.Swatch13 = color;
    }

    #endregion
    #region Designer

    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Components are released only on explicit disposal, never from the finalizer path.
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
