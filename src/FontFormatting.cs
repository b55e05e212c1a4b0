/*
 * Builds font-formatting commands for chart elements, conditional formats, cell selections and
 * shapes, and records which font properties to change. Each FontTarget subclass reports whether it
 * has a font and whether it may be formatted. It also gives the current font and the options that
 * apply, and creates a command together with the FontChanges object paired with it. The cell and
 * shape targets switch to the in-place editor's font whenever the workbook reports editing, so one
 * target serves both modes. FontChanges stores each requested value with a bit in a flag set, and
 * ApplyTo writes only the flagged properties.
 */
using System.Runtime.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

internal abstract partial class FontFormatting
{

	protected FontFormatting()
	{
	}

	internal abstract partial class FontTarget
	{
		/// <summary>
		/// Context given at construction; the validator, command manager and editor are all reached
		/// through it on each call.
		/// </summary>
		private WorkbookCloser context;

		[SpecialName]
		internal abstract bool HasTarget();

		[SpecialName]
		internal abstract bool CanApply();

		[SpecialName]
		internal abstract IFont GetFont();

		internal abstract void CreateCommand(out Command command, out FontChanges changes);

		internal FontTarget(WorkbookCloser controller)
		{
			context = controller;
		}

		[SpecialName]
		internal CommandState GetValidator()
		{
			return this.GetCommandManager().ActiveValidator;
		}

		[SpecialName]
		internal IColors GetColors()
		{
			return this.GetValidator().Colors();
		}

		[SpecialName]
		internal CommandManager GetCommandManager()
		{
			return this.GetContext().GetCommandManager();
		}

		[SpecialName]
		internal SelectionEditorBase GetEditor()
		{
			return this.GetContext().Editor();
		}

		/// <summary>
		/// Subclasses override these to hide options the target cannot take; the conditional-format
		/// target turns off both name and size.
		/// </summary>
		[SpecialName]
		internal virtual bool AllowsFontName()
		{
			return true;
		}

		[SpecialName]
		internal virtual bool AllowsFontSize()
		{
			return true;
		}

		/// <summary>
		/// Reads the editing state through the context cast to IWorkbookLock, so the context must
		/// implement that interface.
		/// </summary>
		[SpecialName]
		internal bool IsEditing()
		{
			return ((IWorkbookLock)this.GetContext()).IsEditing();
		}

		[SpecialName]
		internal WorkbookCloser GetContext()
		{
			return context;
		}

		/// <summary>
		/// Default underline choices for text; the cell target returns a different list.
		/// </summary>
		[SpecialName]
		internal virtual UnderlineStyle[] GetUnderlineStyles()
		{
			return UiUtility.TextUnderlineStyles;
		}

		internal partial class ChartFontTarget : FontFormatting.FontTarget
		{

			internal ChartFontTarget(WorkbookCloser controller, ChartElementRef elementRef) : 
				base(controller)
			{
				element = elementRef;
			}

			internal ChartFontTarget(WorkbookCloser controller, ChartElementId elementId) : 
				this(controller, ChartElementRef.FromId(elementId))
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				return this.HasFont();
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return this.GetValidator().CanFormatChart() && this.HasTarget();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				// Without a chart there is no font; HasTarget then returns false, so CanApply
				// fails too.
				if (!this.HasChart())
				{
					return null;
				}
				return element.GetFont(this.GetChart());
			}

			internal override void CreateCommand(out Command command, out FontFormatting.FontChanges changes)
			{
				// Calls GetFont, so it expects a chart to be present; check CanApply first.
				ChartCommand.ChartFontCommand fontCommand = new ChartCommand.ChartFontCommand(this.GetChart(), this.GetFont());
				command = fontCommand;
				changes = fontCommand.GetState();
			}

			[SpecialName]
			private IChart GetChart()
			{
				return this.GetValidator().Chart();
			}

			[SpecialName]
			private bool HasChart()
			{
				return this.GetValidator().HasChart();
			}

			[SpecialName]
			private bool HasFont()
			{
				return this.GetFont() != null;
			}
		}

		internal class ConditionFontTarget : FontFormatting.FontTarget
		{
			private IFormatCondition condition;

			internal ConditionFontTarget(WorkbookCloser controller, IFormatCondition formatCondition) : 
				base(controller)
			{
				condition = formatCondition;
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// Only the presence of a condition is checked; GetFont reads condition.Font
				// directly and relies on this holding.
				return condition != null;
			}

			[SpecialName]
			internal override bool CanApply()
			{
				// Permission follows cell formatting, not anything about the condition itself.
				return this.GetValidator().CanFormatCells();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				return condition.Font;
			}

			[SpecialName]
			internal override bool AllowsFontName()
			{
				return false;
			}

			[SpecialName]
			internal override bool AllowsFontSize()
			{
				return false;
			}

			internal override void CreateCommand(out Command command, out FontFormatting.FontChanges changes)
			{
				// Targets the current selection together with the stored condition.
				RangeCommand.FormatConditionFontCommand fontCommand = new RangeCommand.FormatConditionFontCommand(this.GetRange(), condition);
				command = fontCommand;
				changes = fontCommand.Logic;
			}

			[SpecialName]
			private IRange GetRange()
			{
				return this.GetValidator().Selection();
			}
		}

		internal class CellFontTarget : FontFormatting.FontTarget
		{

			internal CellFontTarget(WorkbookCloser controller) : 
				base(controller)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// Outside editing, a target exists when a range is selected; during in-place
				// editing, only when the validator allows formatting the edited text.
				if (!base.IsEditing())
				{
					return this.HasRange();
				}
				return this.IsEditorActive();
			}

			[SpecialName]
			internal override bool CanApply()
			{
				if (!base.IsEditing())
				{
					return this.IsRangeEditable();
				}
				return this.IsEditorActive();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				if (!base.IsEditing())
				{
					return this.GetRange().Font;
				}
				// During editing the font comes from the editor, so changes touch the edited text
				// rather than the whole selected range.
				return base.GetEditor().EditFont();
			}

			[SpecialName]
			internal override UnderlineStyle[] GetUnderlineStyles()
			{
				return UiUtility.UnderlineStyles;
			}

			internal override void CreateCommand(out Command command, out FontFormatting.FontChanges changes)
			{
				// Editing and non-editing produce different command types, each paired with its
				// own changes object, so callers must not assume a single command class.
				if (base.IsEditing())
				{
					EditedTextCommands.FontCommand textCommand = new EditedTextCommands.FontCommand(base.GetEditor().EditFont());
					command = textCommand;
					changes = textCommand.GetChanges();
					return;
				}
				RangeCommand.FormatFormatConditionFont fontCommand = new RangeCommand.FormatFormatConditionFont(this.GetRange());
				command = fontCommand;
				changes = fontCommand.Logic;
			}

			[SpecialName]
			private bool IsRangeEditable()
			{
				return this.GetValidator().CanFormatCells();
			}

			[SpecialName]
			private bool IsEditorActive()
			{
				return this.GetValidator().CanFormatEditedText();
			}

			[SpecialName]
			private bool HasRange()
			{
				return this.GetValidator().HasSelection();
			}

			[SpecialName]
			private IRange GetRange()
			{
				return this.GetValidator().Selection();
			}
		}

		internal class ShapeFontTarget : FontFormatting.FontTarget
		{

			internal ShapeFontTarget(WorkbookCloser controller) : 
				base(controller)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				if (!base.IsEditing())
				{
					// Outside editing, needs shapes selected with the Text bit in the selection
					// kind; filled shapes without that bit do not count.
					return this.HasTextShapes();
				}
				return this.IsEditorActive();
			}

			[SpecialName]
			internal override bool CanApply()
			{
				if (!base.IsEditing())
				{
					return this.AreShapesEditable();
				}
				return this.IsEditorActive();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				if (!base.IsEditing())
				{
					// Reads the font of the shape range's text frame characters.
					return this.GetShapes().TextFrame.Characters.Font;
				}
				return base.GetEditor().EditFont();
			}

			internal override void CreateCommand(out Command command, out FontFormatting.FontChanges changes)
			{
				if (base.IsEditing())
				{
					EditedTextCommands.FontCommand textCommand = new EditedTextCommands.FontCommand(base.GetEditor().EditFont());
					command = textCommand;
					changes = textCommand.GetChanges();
					return;
				}
				ShapeRangeCommand.FormatFontCommand fontCommand = new ShapeRangeCommand.FormatFontCommand(this.GetShapes());
				command = fontCommand;
				changes = fontCommand.GetSettings();
			}

			[SpecialName]
			private bool AreShapesEditable()
			{
				return this.GetValidator().CanFormatShapes();
			}

			[SpecialName]
			private bool IsEditorActive()
			{
				return this.GetValidator().CanFormatEditedShapeText();
			}

			[SpecialName]
			private bool HasTextShapes()
			{
				return this.GetValidator().HasShapes() && (this.GetValidator().SelectionKind() & ShapeSelectionKind.Text) != 0;
			}

			[SpecialName]
			private IShapeRange GetShapes()
			{
				return this.GetValidator().ShapeRange();
			}
		}
	}

	internal partial class FontChanges
	{

		/// <summary>
		/// Each stored value means something only when its bit in setFlags is set.
		/// </summary>
		private string fontName;

		private double fontSize;

		private bool bold;

		private bool italic;

		private bool strikethrough;

		private bool superscript;

		private bool subscript;

		private UnderlineStyle underline;

		/// <summary>
		/// Starts at None and is only ever added to, so a property stays requested once set, and a
		/// repeated setter keeps its last value.
		/// </summary>
		private FontChanges.FontFlags setFlags;

		internal FontChanges()
		{
			setFlags = FontChanges.FontFlags.None;
		}

		[SpecialName]
		internal string Description()
		{
			return "Format Font";
		}

		/// <summary>
		/// Writes the flagged properties in a fixed order, name through underline. Example:
		/// SetSize(12) then SetBold(true) gives setFlags 2 | 4 = 6, so ApplyTo sets Size to 12 and
		/// Bold to true and leaves every other font property as it was.
		/// </summary>
		internal void ApplyTo(IFont font)
		{
			if (this.IsNameSet())
			{
				font.Name = fontName;
			}
			if (this.IsSizeSet())
			{
				font.Size = fontSize;
			}
			if (this.IsBoldSet())
			{
				font.Bold = bold;
			}
			if (this.IsItalicSet())
			{
				font.Italic = italic;
			}
			if (this.IsStrikethroughSet())
			{
				font.Strikethrough = strikethrough;
			}
			if (this.IsSuperscriptSet())
			{
				font.Superscript = superscript;
			}
			if (this.IsSubscriptSet())
			{
				font.Subscript = subscript;
			}
			// The color goes through FontImplBase, so a font of another type throws when the color
			// flag is set.
			if (this.IsColorSet())
			{
				((FontImplBase)font).SetColor(color);
			}
			if (this.IsUnderlineSet())
			{
				font.Underline = underline;
			}
		}

		[SpecialName]
		internal void SetName(string value)
		{
			// Each setter stores its value and ORs in its own bit; no other bit is cleared.
			fontName = value;
			setFlags |= FontChanges.FontFlags.NameSet;
		}

		[SpecialName]
		internal void SetSize(double value)
		{
			fontSize = value;
			setFlags |= FontChanges.FontFlags.SizeSet;
		}

		[SpecialName]
		internal void SetBold(bool value)
		{
			bold = value;
			setFlags |= FontChanges.FontFlags.BoldSet;
		}

		[SpecialName]
		internal void SetItalic(bool value)
		{
			italic = value;
			setFlags |= FontChanges.FontFlags.ItalicSet;
		}

		[SpecialName]
		internal void SetStrikethrough(bool value)
		{
			strikethrough = value;
			setFlags |= FontChanges.FontFlags.StrikethroughSet;
		}

		[SpecialName]
		internal void SetSuperscript(bool value)
		{
			superscript = value;
			setFlags |= FontChanges.FontFlags.SuperscriptSet;
		}

		[SpecialName]
		internal void SetSubscript(bool value)
		{
			subscript = value;
			setFlags |= FontChanges.FontFlags.SubscriptSet;
		}

		[SpecialName]
		internal void SetColor(ColorValue value)
		{
			color = value;
			setFlags |= FontChanges.FontFlags.ColorSet;
		}

		[SpecialName]
		internal void SetUnderline(UnderlineStyle value)
		{
			underline = value;
			setFlags |= FontChanges.FontFlags.UnderlineSet;
		}

		[SpecialName]
		private bool IsNameSet()
		{
			return (setFlags & FontChanges.FontFlags.NameSet) != 0;
		}

		[SpecialName]
		private bool IsSizeSet()
		{
			return (setFlags & FontChanges.FontFlags.SizeSet) != 0;
		}

		[SpecialName]
		private bool IsBoldSet()
		{
			return (setFlags & FontChanges.FontFlags.BoldSet) != 0;
		}

		[SpecialName]
		private bool IsItalicSet()
		{
			return (setFlags & FontChanges.FontFlags.ItalicSet) != 0;
		}

		[SpecialName]
		private bool IsStrikethroughSet()
		{
			return (setFlags & FontChanges.FontFlags.StrikethroughSet) != 0;
		}

		[SpecialName]
		private bool IsSuperscriptSet()
		{
			return (setFlags & FontChanges.FontFlags.SuperscriptSet) != 0;
		}

		[SpecialName]
		private bool IsSubscriptSet()
		{
			return (setFlags & FontChanges.FontFlags.SubscriptSet) != 0;
		}

		[SpecialName]
		private bool IsColorSet()
		{
			return (setFlags & FontChanges.FontFlags.ColorSet) != 0;
		}

		[SpecialName]
		private bool IsUnderlineSet()
		{
			return (setFlags & FontChanges.FontFlags.UnderlineSet) != 0;
		}

		/// <summary>
		/// Every flag other than None is a distinct power of two (NameSet is 1 and SizeSet 2 by
		/// implicit numbering), so the bits combine in setFlags without overlap.
		/// </summary>
		private enum FontFlags
		{
			None,
			NameSet,
			SizeSet,
			BoldSet = 4,
			ItalicSet = 8,
			StrikethroughSet = 16,
			SuperscriptSet = 32,
			SubscriptSet = 64,
			ColorSet = 128,
			UnderlineSet = 256,
			AllSet = 65535
		}
	}
}
