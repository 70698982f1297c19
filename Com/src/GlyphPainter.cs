/*
 * Draws a small pixel glyph onto a GDI+ surface using filled rectangles, in a frame, selected or
 * disabled style. Every style uses the same 10-pixel-wide, 18-pixel-tall outline anchored at the
 * given top-left corner. A horizontal bar at row 9 splits that outline into an upper and a lower
 * area. The styles differ only in brush colour and in which inner areas get filled. DrawCentered
 * picks the selected style and works out the corner for a square area.
 */
using System.Drawing;

internal sealed class GlyphPainter {
    /// <summary>
    /// Subtracting half the glyph size (5 and 9) from half the area centres the glyph; for size 32
    /// the corner is (11, 7), so the glyph spans columns 11–20 and rows 7–24.
    /// </summary>
    public static void DrawCentered(Graphics graphics, int size, bool highlighted)
    {
        DrawSelectedGlyph(graphics, size / 2 - 5, size / 2 - 9, highlighted);
    }

    /// <summary>
    /// Draws only the outline and the six single-pixel dots, with no filled areas.
    /// </summary>
    public static void DrawFrame(Graphics graphics, int x, int y, bool highlighted)
    {
        var color = highlighted ? Color.WhiteSmoke : Color.DimGray;
        SolidBrush solidBrush = new SolidBrush(color);

        // The finally block disposes the brush even if a FillRectangle call throws.
        try
        {
            graphics.FillRectangle(solidBrush, x + 2, y, 6, 3);
            graphics.FillRectangle(solidBrush, x, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 1, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 8, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 9, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 2, y + 9, 6, 1);
            graphics.FillRectangle(solidBrush, x + 2, y + 17, 6, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 15, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 15, 1, 1);
        }
        finally
        {
            solidBrush.Dispose();
        }
    }

    /// <summary>
    /// Without highlighting this draws the same shapes as DrawFrame in DimGray. With highlighting
    /// it draws a black outline, a red lower area, white dots and a white upper area.
    /// </summary>
    public static void DrawSelectedGlyph(Graphics graphics, int x, int y, bool highlighted)
    {
        var color = highlighted ? Color.Black : Color.DimGray;
        SolidBrush solidBrush = new SolidBrush(color);

        try
        {
            graphics.FillRectangle(solidBrush, x + 2, y, 6, 3);
            graphics.FillRectangle(solidBrush, x, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 1, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 8, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 9, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 2, y + 9, 6, 1);
            graphics.FillRectangle(solidBrush, x + 2, y + 17, 6, 1);
            // The lower area (rows 10–16) is filled before the dots, so the dots that follow are
            // drawn on top of it.
            if (highlighted)
            {
                // (184, 28, 0) is the same colour the disabled style uses when not highlighted.
                solidBrush.Color = Color.FromArgb(184, 28, 0);
                graphics.FillRectangle(solidBrush, x + 2, y + 10, 6, 7);
                solidBrush.Color = Color.Black;
            }
            if (highlighted)
            {
                solidBrush.Color = Color.White;
            }
            // The dots sit in columns 3 and 6 on rows 11, 13 and 15, all inside the lower area.
            graphics.FillRectangle(solidBrush, x + 3, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 15, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 15, 1, 1);
            // This 6x6 fill covers rows 3–8, between the top piece and the row-9 bar, so it never
            // covers the dots.
            if (highlighted)
            {
                solidBrush.Color = Color.White;
                graphics.FillRectangle(solidBrush, x + 2, y + 3, 6, 6);
            }
        }
        finally
        {
            solidBrush.Dispose();
        }
    }

    /// <summary>
    /// Draws the glyph in a single colour: white when highlighted, otherwise red.
    /// </summary>
    public static void DrawDisabledGlyph(Graphics graphics, int x, int y, bool highlighted)
    {
        Color color;
        if (highlighted)
        {
            color = Color.White;
        }
        else
        {
            color = Color.FromArgb(184, 28, 0);
        }

        SolidBrush solidBrush = new SolidBrush(color);
        try
        {
            graphics.FillRectangle(solidBrush, x + 2, y, 6, 3);
            graphics.FillRectangle(solidBrush, x, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 1, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 8, y + 1, 1, 16);
            graphics.FillRectangle(solidBrush, x + 9, y + 2, 1, 7);
            graphics.FillRectangle(solidBrush, x + 2, y + 9, 6, 1);
            graphics.FillRectangle(solidBrush, x + 2, y + 17, 6, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 11, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 13, 1, 1);
            graphics.FillRectangle(solidBrush, x + 3, y + 15, 1, 1);
            graphics.FillRectangle(solidBrush, x + 6, y + 15, 1, 1);
            // This 4x4 square in the upper area is the only shape that no other style draws.
            graphics.FillRectangle(solidBrush, x + 3, y + 4, 4, 4);
        }
        finally
        {
            solidBrush.Dispose();
        }
    }
}
