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
}
