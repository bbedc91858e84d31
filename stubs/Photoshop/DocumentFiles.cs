// A plain stand-in for Adobe Photoshop's automation objects, used where Photoshop cannot run:
// the files it writes and opens. A .tif is written through System.Drawing, a .tga as an
// uncompressed 32-bit Targa, both of the document's size in its flat colour; a .psd is the
// stand-in's own record of the whole document (not Adobe's format), which Open gives back.
// Paths arrive with backslashes (Windows paths) and are mapped to slashes here.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace PhotoshopStandIn
{
    internal static class DocumentFiles
    {
        private const int TargaHeaderSize = 18;

        internal static string FileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        internal static string Extension(string path)
        {
            string name = FileName(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot).ToLowerInvariant();
        }

        /// <summary>Writes a document as .psd, .tif or .tga; the alpha is written only when asked for and the document has an alpha channel.</summary>
        internal static void Write(Document doc, string path, string format, bool withAlpha)
        {
            string local = path.Replace('\\', '/');
            int width = Pixels(doc.Width), height = Pixels(doc.Height);
            byte[] bgra = Bgra(doc.FlatColour, withAlpha ? doc.AlphaValue : null);
            switch (format)
            {
                case ".psd":
                    doc.ToXml().Save(local);
                    break;
                case ".tif":
                case ".tiff":
                    WriteTiff(local, width, height, (float)doc.Resolution, bgra, withAlpha && doc.AlphaValue.HasValue);
                    break;
                case ".tga":
                    WriteTarga(local, width, height, bgra);
                    break;
                default:
                    throw new NotSupportedException("The stand-in does not write " + format + " files.");
            }
        }

        /// <summary>
        /// A .psd gives back the document recorded; a .tif, .png or .tga gives a document with one
        /// background layer in the colour of the image's centre pixel, and an alpha channel when
        /// the image has alpha.
        /// </summary>
        internal static Document Open(string path)
        {
            string local = path.Replace('\\', '/');
            if (!File.Exists(local))
                throw new FileNotFoundException("The file does not exist.", path);
            string extension = Extension(path);
            Document doc;
            if (extension == ".psd")
            {
                doc = Document.FromXml(XDocument.Load(local).Root);
            }
            else
            {
                int width, height;
                double resolution = 72.0;
                Color centre;
                bool hasAlpha;
                if (extension == ".tga")
                {
                    centre = ReadTarga(local, out width, out height, out hasAlpha);
                }
                else
                {
                    using (Bitmap bitmap = new Bitmap(local))
                    {
                        width = bitmap.Width;
                        height = bitmap.Height;
                        // A file that records no resolution opens at 72, as in Photoshop.
                        if (bitmap.HorizontalResolution > 0)
                            resolution = bitmap.HorizontalResolution;
                        hasAlpha = Image.IsAlphaPixelFormat(bitmap.PixelFormat);
                        centre = bitmap.GetPixel(width / 2, height / 2);
                    }
                }
                doc = new Document("", width, height, resolution, 8);
                doc.AddOnTop(new ArtLayer(doc, "Background") { IsBackgroundLayer = true, Colour = new Rgb(centre.R, centre.G, centre.B) }, null);
                if (hasAlpha)
                    doc.Channels.Add().Value = centre.A;
            }
            doc.SetFileName(path);
            return doc;
        }

        private static void WriteTiff(string path, int width, int height, float resolution, byte[] bgra, bool withAlpha)
        {
            PixelFormat format = withAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            int bytesPerPixel = withAlpha ? 4 : 3;
            using (Bitmap bitmap = new Bitmap(width, height, format))
            {
                bitmap.SetResolution(resolution, resolution);
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
                byte[] row = new byte[data.Stride];
                for (int x = 0; x < width; x++)
                    Array.Copy(bgra, 0, row, x * bytesPerPixel, bytesPerPixel);
                for (int y = 0; y < height; y++)
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                bitmap.UnlockBits(data);
                bitmap.Save(path, ImageFormat.Tiff);
            }
        }

        private static void WriteTarga(string path, int width, int height, byte[] bgra)
        {
            byte[] header = new byte[TargaHeaderSize];
            header[2] = 2; // uncompressed true colour
            header[12] = (byte)width;
            header[13] = (byte)(width >> 8);
            header[14] = (byte)height;
            header[15] = (byte)(height >> 8);
            header[16] = 32;
            header[17] = 0x28; // 8 alpha bits, first row at the top
            byte[] row = new byte[width * 4];
            for (int x = 0; x < width; x++)
                Array.Copy(bgra, 0, row, x * 4, 4);
            using (FileStream stream = File.Create(path))
            {
                stream.Write(header, 0, header.Length);
                for (int y = 0; y < height; y++)
                    stream.Write(row, 0, row.Length);
            }
        }

        /// <summary>The centre pixel of an uncompressed 24- or 32-bit Targa.</summary>
        private static Color ReadTarga(string path, out int width, out int height, out bool hasAlpha)
        {
            byte[] bytes = File.ReadAllBytes(path);
            int bitsPerPixel = bytes[16];
            if (bytes[1] != 0 || bytes[2] != 2 || (bitsPerPixel != 24 && bitsPerPixel != 32))
                throw new NotSupportedException("The stand-in reads only uncompressed 24- and 32-bit Targa files.");
            width = bytes[12] | (bytes[13] << 8);
            height = bytes[14] | (bytes[15] << 8);
            hasAlpha = bitsPerPixel == 32 && (bytes[17] & 0x0F) > 0;
            int offset = TargaHeaderSize + bytes[0] + ((height / 2) * width + width / 2) * (bitsPerPixel / 8);
            return Color.FromArgb(hasAlpha ? bytes[offset + 3] : 255, bytes[offset + 2], bytes[offset + 1], bytes[offset]);
        }

        private static byte[] Bgra(Rgb colour, double? alpha)
        {
            return new[] { Byte(colour.B), Byte(colour.G), Byte(colour.R), Byte(alpha ?? 255.0) };
        }

        private static byte Byte(double value)
        {
            return (byte)Math.Max(0.0, Math.Min(255.0, Math.Round(value)));
        }

        private static int Pixels(double size)
        {
            return Math.Max(1, (int)Math.Round(size));
        }
    }
}
