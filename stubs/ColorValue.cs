// Stand-in for the workbook engine, which can't be had: a colour as the dialogs pass it to the engine.
using System;

public sealed class ColorValue : IEquatable<ColorValue>
{
    readonly int argb;

    public ColorValue(int argb) { this.argb = argb; }

    public int ToArgb() => argb;
    public bool Equals(ColorValue other) => other != null && other.argb == argb;
    public override bool Equals(object obj) => Equals(obj as ColorValue);
    public override int GetHashCode() => argb;
}
