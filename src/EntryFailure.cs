/*
 * Represents a rejected cell entry as an exception that also says how to present it. Subclasses
 * supply the title, icon, buttons and starting answer, while the base class keeps a tag and the
 * user's answer, both set by whoever shows the failure. ValidationFailure reads each of these from
 * a SpreadsheetGear validation's alert style. A Warning asks Yes/No/Cancel and starts on No,
 * Information shows OK/Cancel and starts on OK, and Stop or any other style shows the error icon
 * and starts on Cancel.
 */
using System;

internal abstract class EntryFailure : Exception
{
	#region Member Variables

	/// <summary>
	/// Starts null, so GetTag returns null until SetTag assigns a tag.
	/// </summary>
	FailureTag tag = null;

	#endregion Member Variables

	#region Existential methods

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract string GetTitle();
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract FailureIcon GetIcon();
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract FailureButtons GetButtons();
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract FailureAnswer GetDefaultResult();

	[System.Runtime.CompilerServices.SpecialName]
	internal FailureTag GetTag()
	{
		return tag;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetTag(FailureTag value)
	{
		tag = value;
	}

	protected EntryFailure()
	{
	}

	#endregion

	/// <summary>
	/// Keeps the default MessageResult value until SetResult is called.
	/// </summary>
	MessageResult result;

	/// <summary>
	/// The answer the user gave when the failure was shown.
	/// </summary>
	internal MessageResult GetResult()
	{
		return result;
	}

	internal void SetResult(MessageResult value)
	{
		result = value;
	}

	/// <summary>
	/// Every override reads the wrapped validation again on each call, so the validation passed to
	/// the constructor must not be null.
	/// </summary>
	internal class ValidationFailure
		: EntryFailure
	{
		SpreadsheetGear.IValidation validation = null;

		internal ValidationFailure(SpreadsheetGear.IValidation validation)
		{
			this.validation = validation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override string GetTitle()
		{
			string text = validation.ErrorTitle;
			// An empty ErrorTitle falls back to the product name.
			if (text.Length > 0)
				return text;
			return UiUtility.ProductName;
		}
		public override string Message
		{
			get
			{
				string text = validation.ErrorMessage;
				if (text.Length == 0)
					text = "Entry does not meet user defined data validation rules.";
				// Only the Warning style appends the question, to match the Yes/No/Cancel buttons
				// that style gets. For example, an empty message under Warning becomes the default
				// sentence, then a blank line, then "Continue?".
				if (validation.AlertStyle == SpreadsheetGear.ValidationAlertStyle.Warning)
					text += "\r\n\r\nContinue?";
				return text;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override FailureIcon GetIcon()
		{
			switch (validation.AlertStyle)
			{
				case SpreadsheetGear.ValidationAlertStyle.Information:
					return FailureIcon.Information;
				case SpreadsheetGear.ValidationAlertStyle.Warning:
					return FailureIcon.Warning;
				case SpreadsheetGear.ValidationAlertStyle.Stop:
				// Stop and any unlisted style share the error icon.
				default:
					return FailureIcon.Error;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override FailureButtons GetButtons()
		{
			switch (validation.AlertStyle)
			{
				case SpreadsheetGear.ValidationAlertStyle.Warning:
					return FailureButtons.YesNoCancel;
				case SpreadsheetGear.ValidationAlertStyle.Stop:
				case SpreadsheetGear.ValidationAlertStyle.Information:
				// Any style other than Warning gets OK/Cancel.
				default:
					return FailureButtons.OkCancel;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal override FailureAnswer GetDefaultResult()
		{
			switch (validation.AlertStyle)
			{
				case SpreadsheetGear.ValidationAlertStyle.Information:
					return FailureAnswer.Ok;
				case SpreadsheetGear.ValidationAlertStyle.Warning:
					return FailureAnswer.No;
				case SpreadsheetGear.ValidationAlertStyle.Stop:
				default:
					return FailureAnswer.Cancel;
			}
		}
	}
}

/// <summary>
/// The icon a failure is shown with.
/// </summary>
internal enum FailureIcon
{
	Information,
	Warning,
	Error,
}

/// <summary>
/// The buttons a failure is shown with: YesNoCancel asks whether to continue, OkCancel only reports.
/// </summary>
internal enum FailureButtons
{
	YesNoCancel,
	OkCancel,
}

/// <summary>
/// The answer a failure's message box starts on.
/// </summary>
internal enum FailureAnswer
{
	Ok,
	No,
	Cancel,
}

/// <summary>
/// What a failure is tagged with by whoever shows it.
/// </summary>
internal sealed class FailureTag
{
}
