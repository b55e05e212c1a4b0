// Stand-in for the workbook engine, which can't be had: pictures: an image file's size, read from its header
// (PNG, GIF, BMP or JPEG), and the crop of a picture (plain in-memory values).
using System;
using System.IO;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Drawing
{
    // An image's bytes and its size in pixels. A file that holds no image it can read is refused with an
    // OutOfMemoryException, as the platform's image library does.
    public sealed class Image
    {
        public Image(string fileName)
        {
            byte[] d = File.ReadAllBytes(fileName);
            int Be16(int i) => d[i] << 8 | d[i + 1];
            int Le16(int i) => d[i] | d[i + 1] << 8;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                (Width, Height) = (Be16(16) << 16 | Be16(18), Be16(20) << 16 | Be16(22));
            else if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
                (Width, Height) = (Le16(6), Le16(8));
            else if (d.Length >= 26 && d[0] == 'B' && d[1] == 'M')
                (Width, Height) = (Le16(18) | Le16(20) << 16, Math.Abs(Le16(22) | Le16(24) << 16));
            else if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                // Segments follow one another up to the frame header (SOF0 to SOF15 but for C4, C8 and CC).
                for (int i = 2; i + 8 < d.Length && d[i] == 0xFF; i += 2 + Be16(i + 2))
                {
                    int marker = d[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        (Width, Height) = (Be16(i + 7), Be16(i + 5));
                        break;
                    }
                }
            }
            if (Width <= 0 || Height <= 0)
                throw new OutOfMemoryException("The file holds no image that can be read.");
            Data = d;
        }

        public byte[] Data { get; }
        public int Width { get; }
        public int Height { get; }
        // At 96 pixels to the inch.
        public double WidthInPoints => Width * 0.75;
        public double HeightInPoints => Height * 0.75;
    }
}

namespace SpreadsheetGear.Shapes
{
    public partial interface IShape
    {
        IPictureFormat PictureFormat { get; }
    }

    public interface IPictureFormat
    {
        double CropTop { get; set; }
        double CropBottom { get; set; }
        double CropLeft { get; set; }
        double CropRight { get; set; }
    }
}

public sealed partial class ShapeImpl
{
    ShapeHelpers.PictureFormatImpl pictureFormat;

    // Only a picture has a picture format.
    public IPictureFormat PictureFormat => Picture == null ? null : pictureFormat ??= new ShapeHelpers.PictureFormatImpl(this);
}

public static partial class ShapeHelpers
{
    // The crop of a picture, in points from each side of its image.
    public sealed class PictureFormatImpl : IPictureFormat
    {
        readonly ShapeImpl shape;

        internal PictureFormatImpl(ShapeImpl shape) { this.shape = shape; }

        public double CropTop { get; set; }
        public double CropBottom { get; set; }
        public double CropLeft { get; set; }
        public double CropRight { get; set; }

        // Resets the picture: no crop, and its image's own size.
        public void Reset()
        {
            CropTop = CropBottom = CropLeft = CropRight = 0;
            shape.Width = shape.Picture.WidthInPoints;
            shape.Height = shape.Picture.HeightInPoints;
        }
    }
}
