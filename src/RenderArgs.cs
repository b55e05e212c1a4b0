/// <summary>
/// One pass of a paint: the canvas and the phase it draws.
/// </summary>
internal sealed class RenderArgs
{
    private readonly Canvas canvas;
    private readonly DrawPhase phase;

    internal RenderArgs(Canvas canvas, DrawPhase phase)
    {
        this.canvas = canvas;
        this.phase = phase;
    }

    internal Canvas GetCanvas() { return canvas; }

    internal DrawPhase GetPhase() { return phase; }
}

internal enum DrawPhase { None, Background, Content, Overlay }
