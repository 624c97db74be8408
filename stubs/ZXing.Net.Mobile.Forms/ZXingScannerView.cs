// Stand-in for ZXing.Net.Mobile's Forms scanner (ZXing.Net.Mobile.Forms). There is no camera:
// while IsScanning is on and the view is on screen, the scanner looks every 250 ms at the image
// file named by the environment variable AUDITMANAGER_QR_IMAGE, decodes it with ZXing.Net and
// raises OnScanResult with what it read (once per file content; a changed file is read again).
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).StartScanning());
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        bool polling;
        bool shown;
        string lastFile;

        public event Action<Result> OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        // Reads the barcode in an image file; null when there is none.
        public static Result Decode(string path)
        {
            using (var bitmap = SKBitmap.Decode(path))
            using (var bgra = bitmap?.Copy(SKColorType.Bgra8888))
            {
                if (bgra == null)
                {
                    return null;
                }
                var source = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                return new BarcodeReaderGeneric { AutoRotate = true, Options = { TryHarder = true } }.Decode(source);
            }
        }

        void StartScanning()
        {
            if (polling || !IsScanning)
            {
                return;
            }
            polling = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                // On screen while the outermost parent is the app; once taken off, it stops.
                Element top = this;
                while (top.Parent != null)
                {
                    top = top.Parent;
                }
                shown |= top is Application;
                polling = IsScanning && (top is Application || !shown);
                if (polling && top is Application && IsAnalyzing)
                {
                    Scan();
                }
                shown &= polling;
                return polling;
            });
        }

        void Scan()
        {
            var path = Environment.GetEnvironmentVariable("AUDITMANAGER_QR_IMAGE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            var file = path + "|" + File.GetLastWriteTimeUtc(path).Ticks;
            if (file == lastFile)
            {
                return;
            }
            lastFile = file;
            var result = Decode(path);
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
        }
    }

    // The scanner's overlay: the text shown under the viewfinder.
    public class ZXingDefaultOverlay : Grid
    {
        public string BottomText { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
