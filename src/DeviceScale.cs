/// <summary>
/// Converts twip measurements to device pixels for the current canvas: Set stores DPI/1440 per
/// axis, so at 96 DPI ScaleX(1440) gives 96. Until Set is called the factors are zero and both
/// methods return 0. Reset clears canvas and mode but keeps the factors.
/// </summary>
internal class DeviceScale
{
	private readonly SheetCommandBase command;

	private DrawPhase mode;

	private Canvas layout;

	private double scaleX;

	private double scaleY;

	internal DeviceScale(SheetCommandBase host)
	{
		command = host;
		mode = DrawPhase.None;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Canvas Layout()
	{
		return layout;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal DrawPhase Mode()
	{
		return mode;
	}

	internal void Reset()
	{
		layout = null;
		mode = DrawPhase.None;
	}

	internal void Set(Canvas canvas, DrawPhase phase)
	{
		layout = canvas;
		mode = phase;
		scaleX = canvas.GetDeviceContext().DpiX() / 1440.0;
		scaleY = canvas.GetDeviceContext().DpiY() / 1440.0;
	}

	internal int ScaleX(int twips)
	{
		return (int)System.Math.Round(twips * scaleX);
	}

	internal int ScaleY(int twips)
	{
		return (int)System.Math.Round(twips * scaleY);
	}
}
