/*
 * Supports shape and comment text editing: the nested TextFitting reads colors, alignment, rich
 * runs and line layout from the first shape selected in its shape source, and the session derives
 * its mode from that shape's type. Each shape lookup goes back to the source, so the result
 * follows the current selection. Detach clears the source after the base detach runs.
 */
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using CharactersImpl = ShapeCharacters;
using EditKey = KeyCode;
using EditSelection = CellFormat;
using RichTextRuns = RichRun.RichText;
using ShapeSource = ShapeSelectionController;
using TextMetrics = DeviceScale;

internal abstract class ShapeTextSession : EditSession
{
	internal class TextFitting : EditSession.Flusher
	{
		private ShapeSource shapeSource;

		internal TextFitting(EditSession session, EditSelection selection, ShapeSource source, EditTrigger trigger, CaretPlacement placement, string text)
			: base(session, selection)
		{
			shapeSource = source;
			// When no text is passed, editing starts from the shape's current characters.
			if (text == null)
			{
				text = Shape().TextFrame.Characters.Text;
			}
			SetTrigger(trigger);
			SetPlacement(placement);
			SetText(text);
		}

		internal override SpreadsheetGear.Color BackColor()
		{
			SpreadsheetGear.Color result = DrawingHelper.ToColor(Shape().Fill);
			// Only a fully opaque fill is used as is; a fill with alpha 128, for example, falls
			// back to the system window color.
			if (result.A == byte.MaxValue)
			{
				return result;
			}
			return SpreadsheetGear.SystemColors.Window;
		}

		internal override SpreadsheetGear.Color LineColor()
		{
			return DrawingHelper.ToColor(Shape().Line);
		}

		internal override SpreadsheetGear.Color ForeColor()
		{
			return DrawingHelper.FontColor(TextFrame().Characters.Font);
		}

		internal override RichTextRuns Runs()
		{
			return ((CharactersImpl)TextFrame().Characters).GetRuns();
		}

		/// <summary>
		/// Distributed is treated as centered, and any value other than center, distributed or
		/// right becomes left.
		/// </summary>
		internal HAlign HorizontalAlignment()
		{
			switch (TextFrame().HorizontalAlignment)
			{
			default:
				return HAlign.Left;
			case HAlign.Center:
			case HAlign.Distributed:
				return HAlign.Center;
			case HAlign.Right:
				return HAlign.Right;
			}
		}

		internal VAlign VerticalAlignment()
		{
			switch (TextFrame().VerticalAlignment)
			{
			// Vertical alignment is folded the same way: distributed becomes center and any
			// unlisted value becomes top.
			default:
				return VAlign.Top;
			case VAlign.Center:
			case VAlign.Distributed:
				return VAlign.Center;
			case VAlign.Bottom:
				return VAlign.Bottom;
			}
		}

		internal override bool CanEdit()
		{
			return !ShapeRules.IsTextLocked(Shape());
		}

		internal IShape Shape()
		{
			// Takes the first shape of the current selection, or null when the source has no
			// selected shapes.
			IShapeRange range = Source().GetSelectedShapes();
			if (range == null)
			{
				return null;
			}
			return range[0];
		}

		internal ShapeSource Source()
		{
			return shapeSource;
		}

		internal ITextFrame TextFrame()
		{
			return Shape().TextFrame;
		}

		/// <summary>
		/// Returns null instead of a command when no shape is selected.
		/// </summary>
		internal ShapeCommand.ShapeTextCommand CreateCommand(ChangeKind kind)
		{
			IShape shape = Shape();
			if (shape != null)
			{
				return new ShapeCommand.ShapeTextCommand(shape, Session(), kind);
			}
			return null;
		}

		internal override void Detach()
		{
			base.Detach();
			shapeSource = null;
		}

		internal TextMetrics GetMetrics()
		{
			return Source().GetMetrics();
		}

		internal void RefreshSource()
		{
			Source().Refresh();
		}

		internal override void GetLayoutLines(out TextLayout.Line[] lines)
		{
			TextLayout layout;
			DrawingHelper.GetLayout(TextFrame(), out layout, out lines);
		}
	}

	internal ShapeTextSession(EditController controller)
		: base(controller)
	{
	}

	internal TextFitting Fitting()
	{
		return (TextFitting)GetFlusher();
	}

	internal override EditMode Mode()
	{
		switch (Fitting().Shape().ShapeType)
		{
		default:
			return EditMode.Shape;
		case ShapeType.Comment:
			return EditMode.Comment;
		}
	}

	internal override void HandlePreviewKey(object sender, KeyInput input)
	{
		EditKey key = input.Key();
		// Tab and Escape are marked both suppressed and handled; all other keys pass through
		// untouched.
		if (key == EditKey.Tab || key == EditKey.Escape)
		{
			input.SetSuppressed(true);
			input.SetHandled(true);
		}
	}
}
