// Stand-in for the host program's plug-in API: drawing wrappers over GDI+.
using System;
using System.Drawing;
using GdiGraphics = System.Drawing.Graphics;

namespace SMath.Drawing
{
    /// <summary>
    /// Drawing surface.
    /// </summary>
    public interface IGraphics
    {
        void FillRectangle(ColorBrush brush, float x, float y, float width, float height);
        void DrawRectangle(ColorPen pen, float x, float y, float width, float height);
        void DrawRectangle(ColorPen pen, Rectangle rectangle);
        void DrawImage(IBitmap image, float x, float y);
        T Unwrap<T>();
    }

    /// <summary>
    /// Bitmap image.
    /// </summary>
    public interface IBitmap : IDisposable
    {
        int Width { get; }
        int Height { get; }
        T Unwrap<T>();
    }

    /// <summary>
    /// IGraphics over a System.Drawing.Graphics.
    /// </summary>
    class NativeGraphics : IGraphics
    {
        readonly GdiGraphics graphics;

        public NativeGraphics(GdiGraphics graphics)
        {
            this.graphics = graphics;
        }

        public void FillRectangle(ColorBrush brush, float x, float y, float width, float height)
        {
            using (Brush b = brush.ToBrush())
                graphics.FillRectangle(b, x, y, width, height);
        }

        public void DrawRectangle(ColorPen pen, float x, float y, float width, float height)
        {
            using (Pen p = pen.ToPen())
                graphics.DrawRectangle(p, x, y, width, height);
        }

        public void DrawRectangle(ColorPen pen, Rectangle rectangle)
        {
            DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawImage(IBitmap image, float x, float y)
        {
            Bitmap bitmap = image.Unwrap<Bitmap>();
            graphics.DrawImage(bitmap, x, y, bitmap.Width, bitmap.Height);
        }

        public T Unwrap<T>()
        {
            return (T)(object)graphics;
        }
    }

    /// <summary>
    /// IBitmap over a System.Drawing.Bitmap.
    /// </summary>
    class NativeBitmap : IBitmap
    {
        readonly Bitmap bitmap;

        public NativeBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width { get { return bitmap.Width; } }
        public int Height { get { return bitmap.Height; } }

        public T Unwrap<T>()
        {
            return (T)(object)bitmap;
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }

    /// <summary>
    /// Solid brush.
    /// </summary>
    public class ColorBrush
    {
        readonly Color color;

        public ColorBrush(Color color)
        {
            this.color = color;
        }

        internal Brush ToBrush()
        {
            return new SolidBrush(color);
        }
    }

    public static class ColorBrushes
    {
        public static ColorBrush White { get { return new ColorBrush(Color.White); } }
    }

    public enum StrokeStyle
    {
        Solid,
        Dash
    }

    /// <summary>
    /// Pen of a colour, width and dash style.
    /// </summary>
    public class ColorPen
    {
        readonly Color color;
        readonly float width;

        public ColorPen(Color color, float width)
        {
            this.color = color;
            this.width = width;
        }

        public StrokeStyle DashStyle { get; set; }

        internal Pen ToPen()
        {
            Pen pen = new Pen(color, width);
            pen.DashStyle = DashStyle == StrokeStyle.Dash ? System.Drawing.Drawing2D.DashStyle.Dash : System.Drawing.Drawing2D.DashStyle.Solid;
            return pen;
        }
    }

    public static class ColorPens
    {
        public static ColorPen White { get { return new ColorPen(Color.White, 1); } }
    }

    public static class GraphicsExtensions
    {
        public static void FillRectangle(this IGraphics graphics, ColorBrush brush, Rectangle rectangle)
        {
            graphics.FillRectangle(brush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static void DrawRectangle(this IGraphics graphics, ColorPen pen, Rectangle rectangle)
        {
            graphics.DrawRectangle(pen, rectangle);
        }
    }

    /// <summary>
    /// Font description: face name, size in points and style.
    /// </summary>
    public class FontInfo
    {
        public FontInfo(string name, float size, FontfaceStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public FontInfo(FontInfo font, FontfaceStyle style)
            : this(font.Name, font.Size, style)
        {
        }

        public string Name { get; }
        public float Size { get; }
        public FontfaceStyle Style { get; }
        public FontFamilyInfo FontFamily { get { return new FontFamilyInfo(Name); } }
    }

    /// <summary>
    /// Font face name.
    /// </summary>
    public class FontFamilyInfo
    {
        public FontFamilyInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Font style flags, convertible both ways to System.Drawing.FontStyle.
    /// </summary>
    public struct FontfaceStyle
    {
        readonly int bits;

        FontfaceStyle(int bits)
        {
            this.bits = bits & 15;
        }

        public static readonly FontfaceStyle Regular = new FontfaceStyle(0);
        public static readonly FontfaceStyle Bold = new FontfaceStyle(1);
        public static readonly FontfaceStyle Italic = new FontfaceStyle(2);
        public static readonly FontfaceStyle Underline = new FontfaceStyle(4);
        public static readonly FontfaceStyle Strikethrough = new FontfaceStyle(8);

        public static FontfaceStyle operator &(FontfaceStyle a, FontfaceStyle b) { return new FontfaceStyle(a.bits & b.bits); }
        public static FontfaceStyle operator |(FontfaceStyle a, FontfaceStyle b) { return new FontfaceStyle(a.bits | b.bits); }
        public static FontfaceStyle operator ~(FontfaceStyle a) { return new FontfaceStyle(~a.bits); }
        public static bool operator ==(FontfaceStyle a, FontfaceStyle b) { return a.bits == b.bits; }
        public static bool operator !=(FontfaceStyle a, FontfaceStyle b) { return a.bits != b.bits; }
        public static implicit operator FontStyle(FontfaceStyle style) { return (FontStyle)style.bits; }
        public static implicit operator FontfaceStyle(FontStyle style) { return new FontfaceStyle((int)style); }

        public override bool Equals(object obj)
        {
            return obj is FontfaceStyle && ((FontfaceStyle)obj).bits == bits;
        }

        public override int GetHashCode()
        {
            return bits;
        }
    }

    public static class FontCache { }
    public static class ColorConvert { }
    public static class GraphicsTransform { }
}

namespace SMath.Drawing.Graphics
{
    /// <summary>
    /// Conversions between native GDI+ objects and the wrappers.
    /// </summary>
    public static class Specifics
    {
        /// <summary>
        /// Wraps a System.Drawing.Bitmap (another Image is copied into one).
        /// </summary>
        public static IBitmap BitmapFromNativeImage<T>(T image)
        {
            object native = image;
            if (native is Bitmap)
                return new NativeBitmap((Bitmap)native);
            if (native is Image)
                return new NativeBitmap(new Bitmap((Image)native));
            throw new ArgumentException("Not a System.Drawing image.", nameof(image));
        }

        /// <summary>
        /// Wraps a System.Drawing.Graphics.
        /// </summary>
        public static IGraphics GraphicsFromNativeCanvas<T>(T canvas)
        {
            GdiGraphics graphics = (object)canvas as GdiGraphics;
            if (graphics == null)
                throw new ArgumentException("Not a System.Drawing.Graphics.", nameof(canvas));
            return new NativeGraphics(graphics);
        }
    }
}
