/// <summary>
/// The resolution of the host's device, and the conversions from points and twips to its pixels.
/// </summary>
internal abstract class DeviceContext
{
    internal abstract double DpiX();

    internal abstract double DpiY();

    internal int PointsToPixelsX(double points) { return (int)System.Math.Round(points * DpiX() / 72d); }

    internal int PointsToPixelsY(double points) { return (int)System.Math.Round(points * DpiY() / 72d); }

    internal int TwipsToPixelsX(int twips) { return (int)System.Math.Round(twips * DpiX() / 1440d); }

    internal int TwipsToPixelsY(int twips) { return (int)System.Math.Round(twips * DpiY() / 1440d); }

    // ---- Pixels back to points, for the shapes a drag moves.

    internal double FromPixelX(int pixels) { return pixels * 72d / DpiX(); }

    internal double FromPixelY(int pixels) { return pixels * 72d / DpiY(); }
}
