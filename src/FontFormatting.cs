using __n206dffe318ff077032975b7b = ChartElementRef;
using __nd4720985abfdcad77011e425 = ColorValue;
using 亏 = CommandState;
using 倘 = RangeCommand;
using 늂 = IWorkbookLock;
using 癹 = SelectionEditorBase;
using 㨬 = FontImplBase;
using 펰 = ChartElementId;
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
		private WorkbookCloser context;

		[SpecialName]
		internal abstract bool HasTarget();

		[SpecialName]
		internal abstract bool CanApply();

		[SpecialName]
		internal abstract IFont GetFont();

		internal abstract void CreateCommand(out Command A_0, out FontChanges A_1);

		internal FontTarget(WorkbookCloser A_0)
		{
			context = A_0;
		}

		[SpecialName]
		internal 亏 GetValidator()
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
		internal 癹 GetEditor()
		{
			return this.GetContext().Editor();
		}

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

		[SpecialName]
		internal bool IsEditing()
		{
			// True while in-place text editing is active; cell and shape targets then act on the
			// editor's font instead of the selection.
			return ((늂)this.GetContext()).IsEditing();
		}

		[SpecialName]
		internal WorkbookCloser GetContext()
		{
			return context;
		}

		[SpecialName]
		internal virtual UnderlineStyle[] GetUnderlineStyles()
		{
			return UiUtility.TextUnderlineStyles;
		}

		internal partial class ChartFontTarget : FontFormatting.FontTarget
		{

			internal ChartFontTarget(WorkbookCloser A_0, __n206dffe318ff077032975b7b A_1) : 
				base(A_0)
			{
				aon = A_1;
			}

			internal ChartFontTarget(WorkbookCloser A_0, 펰 A_1) : 
				this(A_0, __n206dffe318ff077032975b7b.FromId(A_1))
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
				// Needs the validator check and a resolved font; GetFont returns null when no
				// chart is active.
				return this.GetValidator().CanFormatChart() && this.HasTarget();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				if (!this.HasChart())
				{
					return null;
				}
				return aon.GetFont(this.GetChart());
			}

			internal override void CreateCommand(out Command A_0, out FontFormatting.FontChanges A_1)
			{
				ChartCommand.ChartFontCommand e = new ChartCommand.ChartFontCommand(this.GetChart(), this.GetFont());
				A_0 = e;
				A_1 = e.GetState();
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

			internal ConditionFontTarget(WorkbookCloser A_0, IFormatCondition A_1) : 
				base(A_0)
			{
				condition = A_1;
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				return condition != null;
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return this.GetValidator().CanFormatCells();
			}

			[SpecialName]
			internal override IFont GetFont()
			{
				return condition.Font;
			}

			/// <summary>
			/// Conditional-format fonts do not accept a name or size, so the dialog should disable
			/// those fields.
			/// </summary>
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

			internal override void CreateCommand(out Command A_0, out FontFormatting.FontChanges A_1)
			{
				倘.FormatConditionFontCommand e = new 倘.FormatConditionFontCommand(this.GetRange(), condition);
				A_0 = e;
				A_1 = e.Logic;
			}

			[SpecialName]
			private IRange GetRange()
			{
				return this.GetValidator().Selection();
			}
		}

		internal class CellFontTarget : FontFormatting.FontTarget
		{

			internal CellFontTarget(WorkbookCloser A_0) : 
				base(A_0)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// While editing, the target exists only if the editor is active; otherwise a
				// selected range is needed.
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
				return base.GetEditor().EditFont();
			}

			[SpecialName]
			internal override UnderlineStyle[] GetUnderlineStyles()
			{
				// Cells offer their own underline style list instead of the base list.
				return UiUtility.UnderlineStyles;
			}

			internal override void CreateCommand(out Command A_0, out FontFormatting.FontChanges A_1)
			{
				// The editing check must come first: while editing, the command wraps the editor's
				// font so the change lands on the text being typed, not on the whole range.
				if (base.IsEditing())
				{
					匪.鲁 e = new 匪.鲁(base.GetEditor().EditFont());
					A_0 = e;
					A_1 = e.鯾();
					return;
				}
				倘.FormatFormatConditionFont e2 = new 倘.FormatFormatConditionFont(this.GetRange());
				A_0 = e2;
				A_1 = e2.Logic;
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

			internal ShapeFontTarget(WorkbookCloser A_0) : 
				base(A_0)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				if (!base.IsEditing())
				{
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
					return this.GetShapes().TextFrame.Characters.Font;
				}
				return base.GetEditor().EditFont();
			}

			internal override void CreateCommand(out Command A_0, out FontFormatting.FontChanges A_1)
			{
				if (base.IsEditing())
				{
					匪.鲁 e = new 匪.鲁(base.GetEditor().EditFont());
					A_0 = e;
					A_1 = e.鯾();
					return;
				}
				ShapeRangeCommand.FormatFontCommand e2 = new ShapeRangeCommand.FormatFontCommand(this.GetShapes());
				A_0 = e2;
				A_1 = e2.GetSettings();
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
				// Needs a shape selection with bit 2048 of the selection flags set; other shape
				// selections have no text target.
				return this.GetValidator().HasShapes() && ((int)this.GetValidator().SelectionKind() & 2048) != 0;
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

		private string fontName;

		private double fontSize;

		private bool bold;

		private bool italic;

		private bool strikethrough;

		private bool superscript;

		private bool subscript;

		private UnderlineStyle underline;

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
		/// Properties are written in a fixed order: name, size, styles, color, then underline.
		/// </summary>
		internal void ApplyTo(IFont A_0)
		{
			if (this.IsNameSet())
			{
				A_0.Name = fontName;
			}
			if (this.IsSizeSet())
			{
				A_0.Size = fontSize;
			}
			if (this.IsBoldSet())
			{
				A_0.Bold = bold;
			}
			if (this.IsItalicSet())
			{
				A_0.Italic = italic;
			}
			if (this.IsStrikethroughSet())
			{
				A_0.Strikethrough = strikethrough;
			}
			if (this.IsSuperscriptSet())
			{
				A_0.Superscript = superscript;
			}
			if (this.IsSubscriptSet())
			{
				A_0.Subscript = subscript;
			}
			if (this.IsColorSet())
			{
				((㨬)(object)A_0).SetColor(aow);
			}
			if (this.IsUnderlineSet())
			{
				A_0.Underline = underline;
			}
		}

		[SpecialName]
		internal void SetName(string A_0)
		{
			fontName = A_0;
			setFlags |= FontChanges.FontFlags.NameSet;
		}

		[SpecialName]
		internal void SetSize(double A_0)
		{
			fontSize = A_0;
			setFlags |= FontChanges.FontFlags.SizeSet;
		}

		[SpecialName]
		internal void SetBold(bool A_0)
		{
			bold = A_0;
			setFlags |= FontChanges.FontFlags.BoldSet;
		}

		[SpecialName]
		internal void SetItalic(bool A_0)
		{
			italic = A_0;
			setFlags |= FontChanges.FontFlags.ItalicSet;
		}

		[SpecialName]
		internal void SetStrikethrough(bool A_0)
		{
			strikethrough = A_0;
			setFlags |= FontChanges.FontFlags.StrikethroughSet;
		}

		[SpecialName]
		internal void SetSuperscript(bool A_0)
		{
			superscript = A_0;
			setFlags |= FontChanges.FontFlags.SuperscriptSet;
		}

		[SpecialName]
		internal void SetSubscript(bool A_0)
		{
			subscript = A_0;
			setFlags |= FontChanges.FontFlags.SubscriptSet;
		}

		[SpecialName]
		internal void SetColor(__nd4720985abfdcad77011e425 A_0)
		{
			aow = A_0;
			setFlags |= FontChanges.FontFlags.ColorSet;
		}

		[SpecialName]
		internal void SetUnderline(UnderlineStyle A_0)
		{
			underline = A_0;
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
		/// One bit per property; AllSet covers the low 16 bits, more than the nine defined flags.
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
