/*
 * Holds the shared colors as mutable static fields. None is assigned here, so each starts as the
 * default Color until other code sets it.
 */
using System.Drawing;

internal static class ColorPalette
{
    public static Color MenuBackColor;
    public static Color MenuBorderColor;
    public static Color SelectedBackColor;
    public static Color SelectedBorderColor;
    public static Color PressedBackColor;
    public static Color PressedBorderColor;
    public static Color CheckedBackColor;
    public static Color CheckedBorderColor;
    public static Color SeparatorColor;
    public static Color ImageBackColor;
    public static Color DropDownBackColor;
    public static Color DropDownBorderColor;
    public static Color GripColor;
    public static Color TextColor;
}
