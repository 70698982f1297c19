/*
 * Supplies a ProfessionalColorTable whose overridden menu colours all come from ColorPalette, for
 * a ToolStripProfessionalRenderer to use. Each gradient returns one colour for every stop, so menu
 * backgrounds paint flat. Any property that is not overridden keeps the base table's colour.
 */
using System.Windows.Forms;
using System.Drawing;

internal sealed class MenuColorTable : ProfessionalColorTable
{
    public MenuColorTable()
    {
    }

    /// <summary>
    /// Begin and end return the same colour, so the menu strip background has no visible gradient.
    /// </summary>
    public override Color MenuStripGradientBegin
    {
        get
        {
            return ColorPalette.MenuBackColor;
        }
    }

    public override Color MenuStripGradientEnd
    {
        get
        {
            return ColorPalette.MenuBackColor;
        }
    }

    /// <summary>
    /// All three pressed stops share one colour, so a pressed item paints flat.
    /// </summary>
    public override Color MenuItemPressedGradientBegin
    {
        get
        {
            return ColorPalette.PressedBackColor;
        }
    }

    public override Color MenuItemPressedGradientMiddle
    {
        get
        {
            return ColorPalette.PressedBackColor;
        }
    }

    public override Color MenuItemPressedGradientEnd
    {
        get
        {
            return ColorPalette.PressedBackColor;
        }
    }

    public override Color MenuItemSelectedGradientBegin
    {
        get
        {
            return ColorPalette.SelectedBackColor;
        }
    }

    public override Color MenuItemSelectedGradientEnd
    {
        get
        {
            return ColorPalette.SelectedBackColor;
        }
    }

    /// <summary>
    /// MenuItemSelected matches the selected gradient stops, so a selected item looks the same
    /// whichever colour the renderer reads.
    /// </summary>
    public override Color MenuItemSelected
    {
        get
        {
            return ColorPalette.SelectedBackColor;
        }
    }

    /// <summary>
    /// The drop-down border and the selected item's border come from two different palette entries.
    /// </summary>
    public override Color MenuBorder
    {
        get
        {
            return ColorPalette.DropDownBorderColor;
        }
    }

    public override Color MenuItemBorder
    {
        get
        {
            return ColorPalette.SelectedBorderColor;
        }
    }

    /// <summary>
    /// The image margin is also a single colour across its three stops.
    /// </summary>
    public override Color ImageMarginGradientBegin
    {
        get
        {
            return ColorPalette.ImageBackColor;
        }
    }

    public override Color ImageMarginGradientMiddle
    {
        get
        {
            return ColorPalette.ImageBackColor;
        }
    }

    public override Color ImageMarginGradientEnd
    {
        get
        {
            return ColorPalette.ImageBackColor;
        }
    }

}
