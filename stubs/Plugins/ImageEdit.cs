// Stand-in for Plugin.ImageEdit: decodes an image, resizes it (0 for a side keeps the aspect
// ratio) and encodes it as PNG, all through SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.ImageEdit.Abstractions;
using SkiaSharp;

namespace Plugin.ImageEdit.Abstractions
{
    public interface IEditableImage : IDisposable
    {
        int Width { get; }

        int Height { get; }

        IEditableImage Resize(int width, int height);

        byte[] ToPng();
    }

    public interface IImageEdit
    {
        Task<IEditableImage> CreateImageAsync(Stream stream);
    }
}

namespace Plugin.ImageEdit
{
    public static class CrossImageEdit
    {
        public static IImageEdit Current { get; } = new ImageEditImplementation();
    }

    class ImageEditImplementation : IImageEdit
    {
        public Task<IEditableImage> CreateImageAsync(Stream stream)
        {
            return Task.Run<IEditableImage>(() => new EditableImage(SKBitmap.Decode(stream) ?? throw new InvalidDataException("Not an image")));
        }
    }

    class EditableImage : IEditableImage
    {
        SKBitmap bitmap;

        public EditableImage(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        public IEditableImage Resize(int width, int height)
        {
            if (width <= 0)
            {
                width = Math.Max(1, (int)Math.Round((double)bitmap.Width * height / bitmap.Height));
            }
            if (height <= 0)
            {
                height = Math.Max(1, (int)Math.Round((double)bitmap.Height * width / bitmap.Width));
            }
            var resized = bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.High);
            bitmap.Dispose();
            bitmap = resized;
            return this;
        }

        public byte[] ToPng()
        {
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }

        public void Dispose()
        {
            bitmap.Dispose();
        }
    }
}
