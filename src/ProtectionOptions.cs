using System;

/// <summary>
/// What a sheet's protection covers and what it still allows, as the protect commands take it.
/// </summary>
[Flags]
internal enum ProtectionOptions
{
    None = 0,
    AllowFormattingCells = 0x1,
    AllowFormattingColumns = 0x2,
    AllowFormattingRows = 0x4,
    AllowInsertingColumns = 0x8,
    AllowInsertingRows = 0x10,
    AllowInsertingHyperlinks = 0x20,
    AllowDeletingColumns = 0x40,
    AllowDeletingRows = 0x80,
    AllowSorting = 0x100,
    AllowFiltering = 0x200,
    AllowUsingPivotTables = 0x400,
    UserInterfaceOnly = 0x10000000,
    Scenarios = 0x20000000,
    DrawingObjects = 0x40000000,
    Contents = int.MinValue,
}
