/*
 * Holds image file extension constants, each lowercase with a leading dot.
 */
namespace ArtCheckerEditor
{
    public static class ImageExtDefine
    {
        public const string JPG = ".jpg";
        public const string PNG = ".png";
        public const string TGA = ".tga";
    }
}
