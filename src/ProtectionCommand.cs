/*
 * Turns worksheet protection on or off. When the contents option is set it protects the sheet with
 * every option; otherwise it unprotects, asking for a password if the stored one fails.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using PromptResult = MessageResult;

#nullable disable warnings

internal abstract partial class ProtectionCommand : Command
{
  internal partial class ProtectSheet : ProtectionCommand
  {
    internal async Task<bool> ExecuteAsync(object owner)
    {
      if (this.Contents())
      {
        // Selection behaviour is set on the worksheet as its own property, apart from the Protect
        // call.
        this.Worksheet().EnableSelection = this.EnableSelection();
        this.Worksheet().Protect(this.Password(), this.DrawingObjects(), this.Contents(), this.Scenarios(), this.UserInterfaceOnly(), this.AllowFormattingCells(), this.AllowFormattingColumns(), this.AllowFormattingRows(), this.AllowInsertingColumns(), this.AllowInsertingRows(), this.AllowInsertingHyperlinks(), this.AllowDeletingColumns(), this.AllowDeletingRows(), this.AllowSorting(), this.AllowFiltering(), this.AllowUsingPivotTables());
        return true;
      }
      // A failed unprotect is caught, so the user is asked for a password instead of getting an
      // error.
      bool failed = false;
      try
      {
        this.Worksheet().Unprotect(this.Password());
      }
      catch (Exception)
      {
        failed = true;
      }
      if (!failed)
        return true;
      // Only an accepted dialog counts as success; cancelling returns false.
      var result = await this.Prompts().ShowPasswordAsync(owner, this.protectionKey, this.TryUnprotect, "&Password to unprotect sheet:", false);
      return result.Item1 == PromptResult.Accepted;
    }
  }
}
