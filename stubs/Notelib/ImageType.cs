// Stand-in for the host application: Brimeto.Notelib.ImageType, the kinds of image file.
namespace Brimeto.Notelib
{
    /// <summary>Kinds of image file.</summary>
    public enum ImageType
    {
        Bmp,
        Jpeg,
        Png,
    }
}
