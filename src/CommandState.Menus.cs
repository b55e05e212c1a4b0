/// <summary>
/// What the menus ask of the selection beyond the command checks: whether it may be changed, its
/// size, and whether its shapes can move in the drawing order.
/// </summary>
partial class CommandState
{
     /// <summary>
     /// Cells, shapes or a chart sheet that neither the sheet's protection nor the shapes' lock
     /// keeps from being changed.
     /// </summary>
     internal bool IsEditable()
     {
          Refresh();
          return (HasSelection() || HasShapes() || HasChartSheet()) && !contentsProtected && !shapesProtected;
     }
     internal bool IsProtected()
     {
          Refresh();
          return contentsProtected;
     }
     internal bool IsMultiSelection()
     {
          Refresh();
          return areaCount > 1 || shapeCount > 1;
     }
     internal bool IsSingleCell()
     {
          Refresh();
          return HasSelection() && areaCount == 1 && selection.RowCount == 1 && selection.ColumnCount == 1;
     }
     /// <summary>
     /// Shapes are selected that their sheet lets be deleted: it gives Full shape permission.
     /// </summary>
     internal bool CanDeleteShapes()
     {
          return HasShapes() && ShapeSelectionHelper.PermissionOf(ShapeRange().Sheet) == ShapePermission.Full;
     }
     /// <summary>
     /// Some selected shape has a shape in front of it (Forward) or behind it (Backward) that is not
     /// selected too.
     /// </summary>
     internal bool CanMoveForward()
     {
          return HasShapes() && !shapesProtected && Internals.Unwrap(ShapeRange()).CanStep(1);
     }
     internal bool CanMoveBackward()
     {
          return HasShapes() && !shapesProtected && Internals.Unwrap(ShapeRange()).CanStep(-1);
     }
}
