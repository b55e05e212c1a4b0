/*
 * Holds one data-validation rule as plain fields, so a dialog can show and edit it apart from the
 * worksheet. UpdateFrom reads the rule from the active cell of the active validator, or uses fixed
 * defaults when there is none. It reports whether anything changed since the last read. IsSameAs
 * compares two snapshots field by field. ApplyTo writes the snapshot back onto a range, replacing
 * any rule already there.
 */
using CommandValidator = CommandState;
internal abstract class DataValidation {
    internal class Settings {
        internal SpreadsheetGear.ValidationType Type;
        internal SpreadsheetGear.ValidationOperator Operator;
        internal SpreadsheetGear.ValidationAlertStyle AlertStyle;
        internal string Formula1;
        internal string Formula2;
        internal string ErrorMessage;
        internal string ErrorTitle;
        internal string InputMessage;
        internal string InputTitle;
        internal bool IgnoreBlank;
        internal bool InCellDropdown;
        internal bool ShowError;
        internal bool ShowInputMessage;
        /// <summary>
        /// Stays false until the first UpdateFrom, so that call always copies values in and returns
        /// true, even when they equal the field defaults.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Compares all thirteen rule fields, with string.Equals treating two nulls as equal; the
        /// loaded flag is not compared.
        /// </summary>
        internal bool IsSameAs(DataValidation.Settings other) {
            return Type == other.Type && Operator == other.Operator && AlertStyle == other.AlertStyle && IgnoreBlank == other.IgnoreBlank && InCellDropdown == other.InCellDropdown && ShowInputMessage == other.ShowInputMessage && ShowError == other.ShowError && string.Equals(Formula1, other.Formula1) && string.Equals(Formula2, other.Formula2) && string.Equals(this.InputTitle, other.InputTitle) && string.Equals(this.InputMessage, other.InputMessage) && string.Equals(ErrorTitle, other.ErrorTitle) && string.Equals(ErrorMessage, other.ErrorMessage);
        }
        /// <summary>
        /// Returns true only when it overwrote the fields. A caller can use that to refresh a view
        /// only after the selection's rule has changed.
        /// </summary>
        internal bool UpdateFrom(WorkbookCloser context) {
            SpreadsheetGear.ValidationType type;
            SpreadsheetGear.ValidationOperator validationOperator;
            SpreadsheetGear.ValidationAlertStyle alertStyle;
            bool ignoreBlank, inCellDropdown, showInputMessage, showError;
            string formula1, formula2, inputTitle, inputMessage, errorTitle, errorMessage;
            CommandValidator validator = context.GetCommandManager().ActiveValidator;
            // With no selection, or when the active cell has no rule, the else branch fills in a
            // blank rule instead of reading one.
            if (validator.HasSelection() && validator.ActiveCell().HasValidation) {
                SpreadsheetGear.IValidation validation = validator.ActiveCell().Validation;
                type = validation.Type;
                validationOperator = validation.Operator;
                alertStyle = validation.AlertStyle;
                ignoreBlank = validation.IgnoreBlank;
                inCellDropdown = validation.InCellDropdown;
                showInputMessage = validation.ShowInputMessage;
                showError = validation.ShowError;
                // Texts pass through UiUtility.EmptyToNull, so that text and the null defaults
                // below compare alike in the change test that follows.
                formula1 = UiUtility.EmptyToNull(validation.Formula1, true);
                formula2 = UiUtility.EmptyToNull(validation.Formula2, true);
                inputTitle = UiUtility.EmptyToNull(validation.InputTitle, true);
                inputMessage = UiUtility.EmptyToNull(validation.InputMessage, true);
                errorTitle = UiUtility.EmptyToNull(validation.ErrorTitle, true);
                errorMessage = UiUtility.EmptyToNull(validation.ErrorMessage, true);
            } else {
                // Defaults for a cell without validation: type Any, enum defaults for operator and
                // alert style, all four flags on, no formulas or messages.
                type = SpreadsheetGear.ValidationType.Any;
                validationOperator = default(SpreadsheetGear.ValidationOperator);
                alertStyle = default(SpreadsheetGear.ValidationAlertStyle);
                ignoreBlank = true;
                inCellDropdown = true;
                showInputMessage = true;
                showError = true;
                formula1 = null;
                formula2 = null;
                inputTitle = null;
                inputMessage = null;
                errorTitle = null;
                errorMessage = null;
            }
            // Any single difference, or no earlier load, replaces the whole snapshot at once. No
            // field is updated on its own.
            if (!loaded || type != Type || validationOperator != Operator || alertStyle != AlertStyle || ignoreBlank != IgnoreBlank || inCellDropdown != InCellDropdown || showInputMessage != ShowInputMessage || showError != ShowError || !string.Equals(formula1, Formula1) || !string.Equals(formula2, Formula2) || !string.Equals(inputTitle, this.InputTitle) || !string.Equals(inputMessage, this.InputMessage) || !string.Equals(errorTitle, ErrorTitle) || !string.Equals(errorMessage, ErrorMessage)) {
                Type = type;
                Operator = validationOperator;
                AlertStyle = alertStyle;
                IgnoreBlank = ignoreBlank;
                InCellDropdown = inCellDropdown;
                ShowInputMessage = showInputMessage;
                ShowError = showError;
                Formula1 = formula1;
                Formula2 = formula2;
                this.InputTitle = inputTitle;
                this.InputMessage = inputMessage;
                ErrorTitle = errorTitle;
                ErrorMessage = errorMessage;
                loaded = true;
                return true;
            }
            return false;
        }
        internal void ApplyTo(SpreadsheetGear.IRange range) {
            // An existing rule is deleted first, so the Add below builds the rule from these
            // settings alone.
            if (range.HasValidation) {
                range.Validation.Delete();
            }
            SpreadsheetGear.IValidation validation = range.Validation;
            // Add takes type, alert style, operator and both formulas. The titles, messages and
            // flags are set on the new rule after it.
            validation.Add(Type, AlertStyle, Operator, Formula1, Formula2);
            validation.InputTitle = this.InputTitle;
            validation.InputMessage = this.InputMessage;
            validation.ErrorTitle = ErrorTitle;
            validation.ErrorMessage = ErrorMessage;
            validation.ShowInputMessage = ShowInputMessage;
            validation.ShowError = ShowError;
            validation.IgnoreBlank = IgnoreBlank;
            validation.InCellDropdown = InCellDropdown;
        }
    }
}
