using SpreadsheetGear;

/// <summary>
/// The engine's formats as the editor shows them: colours of cell interiors and fonts, the style of
/// a cell's font, and references to the objects the editor is shown over.
/// </summary>
internal static class WpfUtil
{
    /// <summary>
    /// The interior's colour; an interior without fill gives the empty (transparent) colour.
    /// </summary>
    internal static Color ToColor(IInterior interior)
    {
        return interior.Pattern == Pattern.None ? Colors.Empty : Opaque(interior.Color);
    }

    internal static Color ToColor(IFont font) { return Opaque(font.Color); }

    private static Color Opaque(int rgb) { return Color.FromArgb(unchecked((int)0xFF000000) | rgb); }

    /// <summary>
    /// The objects at a cell of the sheet: the cell itself.
    /// </summary>
    internal static void ToTObjectRefs(RangeAdapter sheet, int row, int column, out TObjectRef[] refs)
    {
        refs = new[] { new TObjectRef(sheet, row, column) };
    }
}

/// <summary>
/// A reference to an object of a sheet the editor is shown over: a cell, by its row and column.
/// </summary>
internal readonly struct TObjectRef
{
    internal TObjectRef(IWorksheet sheet, int row, int column)
    {
        Sheet = sheet;
        Row = row;
        Column = column;
    }

    internal IWorksheet Sheet { get; }
    internal int Row { get; }
    internal int Column { get; }
}

/// <summary>
/// The slant of a font as the edit box shows it.
/// </summary>
internal enum FontStyle { Normal, Italic }

/// <summary>
/// A font's style as the engine gives it, and as the edit box shows it (WpfValue).
/// </summary>
internal readonly struct CellFontStyle
{
    internal CellFontStyle(bool italic) { WpfValue = italic ? FontStyle.Italic : FontStyle.Normal; }

    internal FontStyle WpfValue { get; }
}
