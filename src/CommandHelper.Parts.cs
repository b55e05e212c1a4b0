using System;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

internal partial class CommandHelper
{
	/// <summary>
	/// The origin of a new shape: offset points in from the top-left of the shapes it joins, moved on
	/// by the offset while a shape already starts there, so that a new shape never hides another.
	/// </summary>
	private async Task<Tuple<double, double>> ComputeShapeOffsetAsync(UiJob job, int offset)
	{
		IShapes shapes = GetShapes(await GetActiveValidatorAsync2(job));
		double origin = offset;
		for (int index = 0; index < shapes.Count; index++)
		{
			if (shapes[index].Left == origin && shapes[index].Top == origin)
			{
				origin += offset;
				index = -1;
			}
		}
		return Tuple.Create(origin, origin);
	}
}
