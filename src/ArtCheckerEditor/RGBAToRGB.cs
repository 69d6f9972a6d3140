/*
 * Splits a texture into an opaque colour image and, when any pixel is translucent, a grayscale
 * image of its alpha, then writes them beside the source as JPEG, PNG or TGA. The path overload of
 * DoSplit loads the texture asset and passes its folder and base name to the texture overload.
 * That overload checks for alpha with CheckHasAlpha, copies pixels into System.Drawing bitmaps and
 * saves each bitmap through WriteTextureToFile, which uses GetEncoder for JPEG.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using UnityEngine;
using UnityEditor;

namespace ArtCheckerEditor
{
    public static class RGBAToRGB
    {
        /// <summary>
        /// Returns true when any pixel's alpha, taken as a 0–255 byte, is below 255; GetPixel needs
        /// a readable texture. The break only ends the current column's scan.
        /// </summary>
        public static bool CheckHasAlpha(Texture2D pngTex)
        {
            bool hasAlpha = false;
            for (int i = 0; i < pngTex.width; i++)
            {
                for (int j = 0; j < pngTex.height; j++)
                {
                    if (((Color32)pngTex.GetPixel(i, j)).a < 255)
                    {
                        hasAlpha = true;
                        break;
                    }
                }
            }
            return hasAlpha;

        }

        public static void DoSplit(string filePath, string outExt)
        {
            Texture2D inputTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(filePath);
            if (inputTexture != null)
            {
                // For "Assets/UI/icon.png" with ".png", dir is "Assets/UI" and name is "icon", so
                // the outputs are "Assets/UI/icon_rgb.png" and, if translucent,
                // "Assets/UI/icon_a.png"; outExt must include the dot.
                string dir = Path.GetDirectoryName(filePath);
                string file = Path.GetFileNameWithoutExtension(filePath);
                DoSplit(dir, file, inputTexture, outExt);
            }
            else
            {
                Debug.LogError("文件:" + filePath + ";不是纹理!!");
            }
        }

        public static void DoSplit(string dir, string name, Texture2D pngTex, string outExt)
        {

            bool hasAlpha = CheckHasAlpha(pngTex);


            // Both bitmaps are 24-bit RGB with no alpha channel; the alpha bitmap exists only when
            // hasAlpha is true.
            Bitmap bitmapRgb = new Bitmap(pngTex.width, pngTex.height, PixelFormat.Format24bppRgb);
            Bitmap bitmapA = null;
            if (hasAlpha)
            {
                bitmapA = new Bitmap(pngTex.width, pngTex.height, PixelFormat.Format24bppRgb);
            }

            for (int i = 0; i < pngTex.width; i++)
            {
                for (int j = 0; j < pngTex.height; j++)
                {
                    Color32 cl = pngTex.GetPixel(i, j);


                    System.Drawing.Color colorRGB = System.Drawing.Color.FromArgb(cl.r, cl.g, cl.b);
                    // Unity's row 0 is the texture's bottom while a Bitmap's row 0 is its top, so
                    // rows are flipped: with height 4, j = 0 goes to row 3.
                    bitmapRgb.SetPixel(i, pngTex.height - j - 1, colorRGB);

                    if (hasAlpha)
                    {
                        // Alpha is stored as gray by repeating it in all three channels, so alpha
                        // 128 becomes (128,128,128).
                        System.Drawing.Color colorA = System.Drawing.Color.FromArgb(cl.a, cl.a, cl.a);
                        bitmapA.SetPixel(i, pngTex.height - j - 1, colorA);
                    }

                }
            }

            WriteTextureToFile(ref dir, name + "_rgb", outExt, bitmapRgb);

            if (hasAlpha)
            {
                WriteTextureToFile(ref dir, name + "_a", outExt, bitmapA);
            }


            bitmapRgb.Dispose(); bitmapRgb = null;
            if (hasAlpha)
            {
                bitmapA.Dispose(); bitmapA = null;
            }
        }

        /// <summary>
        /// dir is passed by ref, so the caller's variable gets the form with forward slashes and a
        /// trailing slash; it must be non-empty because its last character is read. The returned
        /// path is dir + fileName + ext.
        /// </summary>
        public static string WriteTextureToFile(ref string dir, string fileName, string ext, Bitmap tex)
        {
            dir = dir.Replace('\\', '/');
            if (dir[dir.Length - 1] != '/')
            {
                dir = dir + "/";
            }

            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            string savedPath = dir + fileName + ext;

            // ext is matched exactly and case-sensitively; any other value writes no file but the
            // path is still returned.
            switch (ext)
            {
                case ".jpg":
                    //encode as a JPEG.
                    ImageCodecInfo jpegEncoder = GetEncoder(ImageFormat.Jpeg);
                    EncoderParameters jpegParameters = new EncoderParameters(1);
                    jpegParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality,
                                                          100L);
                    tex.Save(savedPath, jpegEncoder, jpegParameters);
                    break;
                case ".png":
                    tex.Save(savedPath, ImageFormat.Png);
                    break;
                case ".tga":
                    Telnefen.Editor.SharedLibary.ImageTGA newTGA = new Telnefen.Editor.SharedLibary.ImageTGA();
                    newTGA.Image = tex;
                    newTGA.SaveImage(savedPath);
                    break;
            }
            return savedPath;
        }

        /// <summary>
        /// Returns the first codec whose FormatID equals the format's Guid, or null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {

            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

    }
}
