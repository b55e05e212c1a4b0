/*
 * Sheet commands for deleting, tab color, chart sheet protection and visibility. Deletion and
 * visibility changes first show a warning, then run the change through the workbook set's
 * InvokeAsync with the owner attached. Chart sheet protection protects or unprotects, and asks for
 * a password when unprotecting without one fails.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using ConfirmationKind = WorkbookControllerBase.MessageButtons;
using PromptResult = MessageResult;
using TabImpl = SheetImpl;

#nullable disable warnings

internal abstract partial class SheetCommand : Command
{
  internal partial class DeleteSheet : SheetCommand
  {
    internal async Task<bool> ExecuteAsync(object owner)
    {
      // Any result other than Accepted cancels: the sheet stays and the method returns false.
      if (await AsyncBridge.WithOwner(owner, this.ShowConfirmationWithEventAsync(owner, UiUtility.DeleteSheetWarning, ConfirmationKind.Warning)) != PromptResult.Accepted)
        return false;
      await AsyncBridge.WithOwner(owner, this.WorkbookSet.InvokeAsync(owner, this.DeleteSheetCore));
      return true;
    }
  }

  internal class TabColorCommand : SheetCommand
  {
    /// <summary>
    /// Set once in the constructor and applied each time Execute runs.
    /// </summary>
    private readonly ColorValue tabColor;

    internal TabColorCommand(ISheet sheet, ColorValue color)
      : base(sheet)
    {
      this.tabColor = color;
    }

    public override string DisplayText => "Format Tab Color";

    public override CommandUndoSupport UndoSupport => CommandUndoSupport.Ignore;

    protected override bool Execute()
    {
      ((TabImpl)this.Worksheet().Tab).SetColor(this.tabColor);
      return true;
    }
  }

  internal partial class ProtectChartSheet : SheetCommand
  {
    internal async Task<bool> ExecuteAsync(object owner)
    {
      // Protection is applied if either option is set; only when both are false does it unprotect.
      if (this.Contents() || this.DrawingObjects())
      {
        this.ChartSheet().Protect(this.Password(), this.DrawingObjects(), this.Contents(), this.UserInterfaceOnly());
        return true;
      }
      bool failed = false;
      try
      {
        // Passing null first lets a chart sheet with no password unprotect without a prompt.
        this.ChartSheet().Unprotect(null);
      }
      catch (Exception)
      {
        failed = true;
      }
      if (!failed)
        return true;
      var result = await this.Prompts().ShowPasswordAsync(owner, this.protectionKey, this.TryUnprotect, "&Password to unprotect chart sheet:", false);
      return result.Item1 == PromptResult.Accepted;
    }
  }

  internal partial class SetSheetVisibility : SheetCommand
  {
    internal async Task<bool> ExecuteAsync(object owner)
    {
      // Only VeryHidden needs confirmation; any other visibility is applied at once.
      bool proceed = this.visibility != SheetVisibility.VeryHidden;
      if (!proceed)
        proceed = await AsyncBridge.WithOwner(owner, this.ShowConfirmationWithEventAsync(owner, UiUtility.VeryHiddenWarning, ConfirmationKind.Warning)) == PromptResult.Accepted;
      if (!proceed)
        return false;
      // Reached only when no confirmation was needed or the warning was accepted.
      await AsyncBridge.WithOwner(owner, this.WorkbookSet.InvokeAsync(owner, this.ApplyVisibility));
      return true;
    }
  }
}
