// Stand-in for the host application: Brimeto.Notelib.NLSmartBitmap, an image the UI draws.
namespace Brimeto.Notelib
{
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// An image drawn with one colour keyed out as transparent (magenta unless told otherwise).
    /// </summary>
    public class NLSmartBitmap : System.IDisposable
    {
        public NLSmartBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>A blank image of the given size.</summary>
        public NLSmartBitmap(int width, int height)
            : this(new Bitmap(width, height))
        {
        }

        public Bitmap Bitmap { get; }

        /// <summary>The texts drawn on a formatted picture (its name and args); null for plain art.</summary>
        public string Text { get; set; }

        public int Width
        {
            get { return Bitmap.Width; }
        }

        public int Height
        {
            get { return Bitmap.Height; }
        }

        public Size Size
        {
            get { return Bitmap.Size; }
        }

        /// <summary>Adds the image to the list, with its transparent colour keyed out.</summary>
        public void AddToImageList(System.Windows.Forms.ImageList imageList)
        {
            imageList.Images.Add(Bitmap, Color.Magenta);
        }

        public void Dispose()
        {
            Bitmap.Dispose();
        }

        public void DrawTransparent(Graphics graphics, int x, int y, bool disabled)
        {
            DrawTransparent(graphics, x, y, Color.Magenta, disabled);
        }

        /// <summary>Draws the image at (x, y) without the transparent colour; a disabled image is drawn in grey.</summary>
        public void DrawTransparent(Graphics graphics, int x, int y, Color transparentColor, bool disabled)
        {
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorKey(transparentColor, transparentColor);
                if (disabled)
                {
                    attributes.SetColorMatrix(new ColorMatrix(new[]
                    {
                        new[] { 0.3f, 0.3f, 0.3f, 0f, 0f },
                        new[] { 0.59f, 0.59f, 0.59f, 0f, 0f },
                        new[] { 0.11f, 0.11f, 0.11f, 0f, 0f },
                        new[] { 0f, 0f, 0f, 1f, 0f },
                        new[] { 0f, 0f, 0f, 0f, 1f },
                    }));
                }

                graphics.DrawImage(Bitmap, new Rectangle(x, y, Width, Height), 0, 0, Width, Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
