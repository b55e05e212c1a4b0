/*
 * Converts a whole workbook set to and from one byte array, or its Base64 form, made of
 * length-prefixed records. Each record is a little-endian int32 type, an int32 byte length, then
 * that many bytes. The stream holds a header record, then for each workbook its saved
 * native-format bytes followed by its full name as UTF-16 code units, then an end record.
 * Deserialize replays the records into the held set, opening each workbook from memory and
 * applying the following name record to it. Disposing the instance disposes the held set.
 */
using System;
using System.Text;
using System.IO;
using SpreadsheetGear;

internal class WorkbookSetSerializer : IDisposable
{
	private enum Marker
	{
		Workbook
	}

	private enum RecordType
	{
		Header,
		WorkbookData,
		FullName,
		End
	}

	private IWorkbookSet _workbookSet;

	internal WorkbookSetSerializer(IWorkbookSet workbookSet)
	{
		_workbookSet = workbookSet;
	}

	/// <summary>
	/// Creates a fresh set and fills it from data. If parsing throws, the new set is disposed
	/// before the exception is rethrown, so a half-loaded set is not left behind.
	/// </summary>
	internal WorkbookSetSerializer(byte[] data)
	{
		_workbookSet = WorkbookSetFactory.Instance().CreateWorkbookSet();
		try
		{
			Deserialize(data);
		}
		catch
		{
			((IDisposable)this).Dispose();
			throw;
		}
	}

	internal IWorkbookSet WorkbookSet
	{
		get {return _workbookSet;}
		set {_workbookSet = value;}
	}

	void IDisposable.Dispose()
	{
		// Clearing the field makes a second Dispose do nothing.
		if (_workbookSet != null)
		{
			_workbookSet.Dispose();
			_workbookSet = null;
		}
	}

	internal void Deserialize(byte[] data)
	{
		Stream requestStream = InputStreams.Create(new MemoryStream(data), false, -1L, data.Length);
		IWorkbook currentWorkbook = null;
		StringBuilder currentBuilder = new StringBuilder();
		while (true)
		{
			RecordType recordType = (RecordType)ReadInt32(requestStream);
			int length = ReadInt32(requestStream);
			// Rejects negative lengths and lengths larger than the whole input before anything of
			// that size is read.
			if (length < 0 || length > data.Length)
				throw new InvalidDataException();

			switch (recordType)
			{
				case RecordType.End:
					return;
				case RecordType.Header:
					// The header body is read as one int32 and discarded.
					ReadInt32(requestStream);
					break;
				case RecordType.WorkbookData:
					currentWorkbook = _workbookSet.Workbooks.OpenFromMemory(ReadBytes(requestStream, length));
					break;
				case RecordType.FullName:
					// Names take two bytes per character, so an odd length is invalid. For
					// example, length 4 reads two chars and sets them as the full name of the
					// workbook opened by the latest WorkbookData record.
					if ((length & 1) != 0)
						throw new InvalidDataException();
					currentBuilder.Length = 0;
					while (length != 0)
					{
						currentBuilder.Append(ReadChar(requestStream));
						length -= 2;
					}

					WorkbookInternals.From(currentWorkbook).GetDocumentInfo().SetFullName(currentBuilder.ToString());
					break;
				default:
					// Unknown record types are skipped by their length.
					ReadBytes(requestStream, length);
					break;
			}
		}
	}

	internal void Deserialize(string base64)
	{
		Deserialize(Convert.FromBase64String(base64));
	}

	internal byte[] Serialize()
	{
		MemoryStream memoryStream = new BufferStream();
		Stream value = OutputStreams.Create(memoryStream);
		// Header record: type 0, length 4, value 0.
		Write(value, 0);
		Write(value, 4);
		Write(value, 0);
		for (int workbookIndex = 0; workbookIndex < _workbookSet.Workbooks.Count; workbookIndex++)
		{
			StreamingWorkbook workbook = (StreamingWorkbook)_workbookSet.Workbooks[workbookIndex];
			BufferStream dataStream = new BufferStream();
			StreamingWorkbook.ImageLockState lockImagesWhileSaving0 = workbook.ImagesLockedWhileSaving;
			// The current lock state is captured, cleared through the two LockImagesWhileSaving
			// calls when it holds images, and restored in the finally block even if the save
			// throws.
			if (ImageLock.NotEquals(lockImagesWhileSaving0.ShallowAccessToImagesToLock, null))
			{
				workbook.LockImagesWhileSaving(ImageUtil.Empty);
				workbook.LockImagesWhileSaving(null);
			}

			try
			{
				workbook.SaveToStream(dataStream, workbook.NativeFileFormat);
			}
			finally
			{
				workbook.ImagesLockedWhileSaving = lockImagesWhileSaving0;
			}

			Write(value, (int)RecordType.WorkbookData);
			Write(value, (int)dataStream.Length);
			dataStream.WriteTo(value, true);

			Write(value, (int)RecordType.FullName);
			string currentCell = workbook.FullName;
			// Length is in bytes, so the name "Ab" gives 4, written as 41 00 62 00.
			Write(value, currentCell.Length * 2);
			for (int c = 0; c < currentCell.Length; c++)
				Write(value, currentCell[c]);
		}
		Write(value, (int)RecordType.End);
		Write(value, 0);
		value.Close();
		return memoryStream.ToArray();
	}

	internal string SerializeToString()
	{
		return Convert.ToBase64String(Serialize());
	}

	private static byte[] ReadBytes(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		stream.ReadExactly(buffer, 0, count);
		return buffer;
	}

	private static char ReadChar(Stream stream)
	{
		int low = stream.ReadByte();
		int high = stream.ReadByte();
		return (char)(low | high << 8);
	}

	private static int ReadInt32(Stream stream)
	{
		int byte0 = stream.ReadByte();
		int byte1 = stream.ReadByte();
		int byte2 = stream.ReadByte();
		int byte3 = stream.ReadByte();
		// Little-endian order, so bytes 04 00 00 00 give 4.
		return byte0 | byte1 << 8 | byte2 << 16 | byte3 << 24;
	}

	private static void Write(Stream stream, byte[] data)
	{
		stream.Write(data, 0, data.Length);
	}

	private static void Write(Stream stream, char value)
	{
		stream.WriteByte((byte)(value & 255));
		stream.WriteByte((byte)(value >> 8 & 255));
	}

	private static void Write(Stream stream, int value)
	{
		stream.WriteByte((byte)(value & 255));
		stream.WriteByte((byte)(value >> 8 & 255));
		stream.WriteByte((byte)(value >> 16 & 255));
		stream.WriteByte((byte)(value >> 24 & 255));
	}
}
