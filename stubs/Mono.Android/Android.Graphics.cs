// Stand-in for Android.Graphics bitmaps (Mono.Android): decode, scale and compress, done with
// SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var info = new SKImageInfo(dstWidth, dstHeight, src.bitmap.ColorType, src.bitmap.AlphaType);
            return new Bitmap(src.bitmap.Resize(info, filter ? SKFilterQuality.Medium : SKFilterQuality.None));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            bitmap.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            bitmap.Dispose();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }

            /// <summary>
            /// Only JPEG exists here, while Android's CompressFormat also offers PNG and WEBP.
            /// </summary>
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are no image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var bytes = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length)))
            using (var codec = SKCodec.Create(bytes))
            {
                return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
            }
        }
    }
}
