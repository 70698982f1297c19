using System.Drawing;

/// <summary>
/// Each color is Color.Empty until assigned.
/// </summary>
internal static class ColorPalette
{
    public static Color Swatch01;
    public static Color Swatch02;
    public static Color Swatch03;
    public static Color Swatch04;
    public static Color Swatch05;
    public static Color Swatch06;
    public static Color Swatch07;
    public static Color Swatch08;
    public static Color Swatch09;
    public static Color Swatch10;
    public static Color Swatch11;
    public static Color Swatch12;
    public static Color Swatch13;
    public static Color Swatch14;
}
