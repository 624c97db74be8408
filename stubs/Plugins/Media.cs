// Stand-in for Plugin.Media: camera and gallery. The camera writes a blank white JPEG (1600x1200,
// or CustomPhotoSize percent of it) or a short blank MP4 into the app data folder; the gallery
// hands back a copy of the file named by the setting AUDITMANAGER_PICK_FILE (null = cancelled).
// As the camera and gallery are other apps, the result comes back once the app's screen has settled
// (the main queue ran dry).
using System;
using System.IO;
using System.Threading.Tasks;
using Looper = Android.OS.Looper;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        Custom
    }

    public enum VideoQuality
    {
        Low,
        High
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool SaveMetaData { get; set; } = true;

        public PhotoSize PhotoSize { get; set; }

        public int CustomPhotoSize { get; set; } = 100;
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; } = VideoQuality.High;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        bool IsTakeVideoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync();

        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        // An MP4 "ftyp" box and nothing more: a video with no frames.
        static readonly byte[] BlankVideo =
        {
            0, 0, 0, 24, 0x66, 0x74, 0x79, 0x70, 0x69, 0x73, 0x6f, 0x6d, 0, 0, 2, 0,
            0x69, 0x73, 0x6f, 0x6d, 0x6d, 0x70, 0x34, 0x32
        };

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public bool IsTakeVideoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var scale = options.PhotoSize == PhotoSize.Custom ? Math.Clamp(options.CustomPhotoSize, 1, 100) / 100f : 1f;
            var path = NewFile("Pictures", options, "IMG_", ".jpg");
            using (var bitmap = new SKBitmap((int)(1600 * scale), (int)(1200 * scale)))
            using (var file = File.Create(path))
            {
                bitmap.Erase(SKColors.White);
                bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
            }
            return AfterIdle(new MediaFile(path));
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            var picked = Environment.GetEnvironmentVariable("AUDITMANAGER_PICK_FILE");
            if (string.IsNullOrEmpty(picked) || !File.Exists(picked))
            {
                return AfterIdle(null);
            }
            var path = NewFile("Pictures", new StoreCameraMediaOptions { Directory = "Picked", Name = System.IO.Path.GetFileName(picked) }, "", "");
            File.Copy(picked, path);
            return AfterIdle(new MediaFile(path));
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            var path = NewFile("Movies", options, "VID_", ".mp4");
            File.WriteAllBytes(path, BlankVideo);
            return AfterIdle(new MediaFile(path));
        }

        static Task<MediaFile> AfterIdle(MediaFile file)
        {
            var result = new TaskCompletionSource<MediaFile>();
            Action idle = null;
            idle = () =>
            {
                Looper.MainLooper.Idle -= idle;
                Looper.MainLooper.Post(() => result.SetResult(file));
            };
            Looper.MainLooper.Idle += idle;
            return result.Task;
        }

        // The app's media folder (Pictures or Movies, then the asked Directory) and the asked file
        // name, made unique; with no name, prefix + time + extension.
        static string NewFile(string kind, StoreCameraMediaOptions options, string prefix, string extension)
        {
            var folder = AppData.Folder(kind, options?.Directory ?? "");
            var name = Path.GetFileName(options?.Name ?? "");
            if (name == "")
            {
                name = prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extension;
            }
            var path = Path.Combine(folder, name);
            for (var i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
            }
            return path;
        }
    }
}
