using System.Drawing;
using System.IO;

namespace Telnefen.Editor.SharedLibary
{
    /// <summary>
    /// Writes a bitmap as an uncompressed true-colour TGA file (image type 2): 24 bits a pixel, or
    /// 32 when the bitmap's format has alpha, rows stored from the top.
    /// </summary>
    public class ImageTGA
    {
        public Bitmap Image { get; set; }

        public void SaveImage(string path)
        {
            bool hasAlpha = System.Drawing.Image.IsAlphaPixelFormat(Image.PixelFormat);
            int bits = hasAlpha ? 32 : 24;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write((byte)0);           // no image id
                w.Write((byte)0);           // no colour map
                w.Write((byte)2);           // uncompressed true-colour
                w.Write(new byte[5]);       // colour map specification
                w.Write((short)0);          // x origin
                w.Write((short)0);          // y origin
                w.Write((short)Image.Width);
                w.Write((short)Image.Height);
                w.Write((byte)bits);
                w.Write((byte)(0x20 | (hasAlpha ? 8 : 0))); // origin top-left, alpha bits
                for (int y = 0; y < Image.Height; y++)
                {
                    for (int x = 0; x < Image.Width; x++)
                    {
                        Color c = Image.GetPixel(x, y);
                        w.Write(c.B);
                        w.Write(c.G);
                        w.Write(c.R);
                        if (hasAlpha)
                            w.Write(c.A);
                    }
                }
            }
        }
    }
}
