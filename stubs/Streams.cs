// Stand-in for the workbook engine, which can't be had: the stream helpers its serializers use.
using System;
using System.IO;

public static class InputStreams
{
    // The next length bytes of the stream (read from position start, or from where it is when start is -1), as a read-only stream; leaveOpen keeps the inner stream open.
    public static Stream Create(Stream stream, bool leaveOpen, long start, int length)
    {
        if (start >= 0) stream.Seek(start, SeekOrigin.Begin);
        var data = new byte[length];
        int read = 0, n;
        while (read < length && (n = stream.Read(data, read, length - read)) > 0) read += n;
        if (!leaveOpen) stream.Dispose();
        return new MemoryStream(data, 0, read, false);
    }
}

public static class OutputStreams
{
    public static Stream Create(Stream stream) => new BufferedStream(stream);
}

// A growable memory buffer that can copy itself to another stream.
public class BufferStream : MemoryStream
{
    // Writes the whole buffer (fromStart) or what follows the current position.
    public void WriteTo(Stream stream, bool fromStart)
    {
        if (fromStart) WriteTo(stream);
        else stream.Write(GetBuffer(), (int)Position, (int)(Length - Position));
    }
}
