// Stand-in for the workbook engine, which can't be had: the workbooks of a set, and opening files (xlsx through ClosedXML).
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;
using SpreadsheetGear;

// The engine's own messages.
public sealed class EngineMessages
{
    public static readonly EngineMessages Instance = new EngineMessages();
    public string PasswordRequired => "The file is password protected.";
    public string PasswordIncorrect => "The password supplied is not correct.";
}

public sealed class WorkbooksImpl : IWorkbooks
{
    readonly WorkbookSetImpl set;
    readonly List<StreamingWorkbook> list = new List<StreamingWorkbook>();
    int untitled;

    internal WorkbooksImpl(WorkbookSetImpl set) { this.set = set; }

    public int Count => list.Count;
    public IWorkbook this[int index] => list[index];
    public bool Contains(IWorkbook workbook) => workbook is StreamingWorkbook w && list.Contains(w);
    internal void Remove(StreamingWorkbook workbook) => list.Remove(workbook);

    public IWorkbook Add()
    {
        IWorkbook workbook = AddBlank();
        workbook.FullName = "Book" + (++untitled);
        return workbook;
    }

    // A workbook with one empty sheet and no name of its own (the caller names it).
    public IWorkbook AddBlank()
    {
        var xl = new XLWorkbook();
        xl.AddWorksheet("Sheet1");
        return Attach(xl, "");
    }

    public IWorkbook Open(string path) => Open(path, null);

    public IWorkbook Open(string path, string password)
    {
        // The loaded workbook reads its source again when it is first saved, so the source stays open.
        return Attach(Load(new MemoryStream(File.ReadAllBytes(path)), password, true), Path.GetFullPath(path));
    }

    public IWorkbook OpenFromStream(Stream stream) => Attach(Load(stream, null, false), "Book" + (++untitled));

    public IWorkbook OpenFromMemory(byte[] data) => OpenFromStream(new MemoryStream(data, false));

    // A workbook protected with a password opens from a file only with that password.
    static XLWorkbook Load(Stream stream, string password, bool checkPassword)
    {
        var xl = new XLWorkbook(stream);
        if (checkPassword && xl.IsPasswordProtected)
        {
            if (password == null)
            {
                xl.Dispose();
                throw new InvalidOperationException(EngineMessages.Instance.PasswordRequired);
            }
            try { ((IXLWorkbookProtection)((IXLWorkbook)xl).Protection.Clone()).Unprotect(password); }
            catch (Exception)
            {
                xl.Dispose();
                throw new UnauthorizedAccessException(EngineMessages.Instance.PasswordIncorrect);
            }
        }
        return xl;
    }

    StreamingWorkbook Attach(XLWorkbook xl, string fullName)
    {
        var workbook = new StreamingWorkbook(set, xl, fullName);
        list.Add(workbook);
        return workbook;
    }
}
