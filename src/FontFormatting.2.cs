using __n206dffe318ff077032975b7b = ChartElementRef;
using __nd4720985abfdcad77011e425 = ColorValue;

internal abstract partial class FontFormatting
{
	internal abstract partial class FontTarget
	{
		internal partial class ChartFontTarget
		{
			private __n206dffe318ff077032975b7b element;
		}
	}

	internal partial class FontChanges
	{
		private __nd4720985abfdcad77011e425 color;
	}
}
