// Stand-in for Syncfusion SfImageEditor (Syncfusion.SfImageEditor.XForms): holds the image of
// Source (file or stream) and the shapes and pen strokes added to it. Save (also the "Save"
// toolbar item) renders a PNG of the image with those edits (a blank one of the view's size when
// there is no image) and hands it to ImageSaving; unless cancelled it is written to the pictures
// folder and ImageSaved follows. "Reset" drops the edits and raises EndReset. Nothing is drawn on
// screen: SelectToolbarItem and DrawPath play the user's toolbar taps and pen strokes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public enum ShapeType
    {
        Circle,
        Path
    }

    public class PenSettings
    {
        public Color Color { get; set; } = Color.Black;
        public float StrokeWidth { get; set; } = 5f;
    }

    public class ToolbarItem : BindableObject
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public ImageSource Icon { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class FooterToolbarItem : ToolbarItem
    {
        public ObservableCollection<ToolbarItem> SubItems { get; set; } = new ObservableCollection<ToolbarItem>();
    }

    public class ToolbarItemSelectedEventArgs : EventArgs
    {
        public ToolbarItem ToolbarItem { get; internal set; }
    }

    public class ImageLoadedEventArgs : EventArgs
    {
    }

    public class EndResetEventArgs : EventArgs
    {
    }

    public class ImageSavingEventArgs : EventArgs
    {
        public Stream Stream { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ImageSavedEventArgs : EventArgs
    {
        public string Location { get; internal set; }
    }

    public class ToolbarSettings : BindableObject
    {
        // The built-in items, by the names the app hides, shows and looks up.
        public ToolbarSettings()
        {
            ToolbarItems.Add(new FooterToolbarItem { Name = "Text", SubItems = { new ToolbarItem { Name = "TextColor" } } });
            ToolbarItems.Add(new FooterToolbarItem
            {
                Name = "Path",
                SubItems = { new ToolbarItem { Name = "StrokeThickness" }, new ToolbarItem { Name = "Colors" }, new ToolbarItem { Name = "Opacity" } }
            });
            foreach (var name in new[] { "Shape", "Transform", "Effects", "Undo", "Redo", "Reset", "Save" })
            {
                ToolbarItems.Add(new ToolbarItem { Name = name });
            }
        }

        public event EventHandler<ToolbarItemSelectedEventArgs> ToolbarItemSelected;

        public ObservableCollection<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        internal IEnumerable<ToolbarItem> AllItems => ToolbarItems.Concat(ToolbarItems.OfType<FooterToolbarItem>().SelectMany(f => f.SubItems ?? new ObservableCollection<ToolbarItem>()));

        internal void RaiseSelected(ToolbarItem item) => ToolbarItemSelected?.Invoke(this, new ToolbarItemSelectedEventArgs { ToolbarItem = item });
    }

    public static class ImageEditorResourceManager
    {
        public static ResourceManager Manager { get; set; }
    }

    public class SfImageEditor : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null,
            propertyChanged: (b, o, n) => ((SfImageEditor)b).Load((ImageSource)n));
        public static readonly BindableProperty ToolbarSettingsProperty = BindableProperty.Create(nameof(ToolbarSettings), typeof(ToolbarSettings), typeof(SfImageEditor), null,
            defaultValueCreator: b => new ToolbarSettings());
        public static readonly BindableProperty DefaultSelectedColorIndexProperty = BindableProperty.Create(nameof(DefaultSelectedColorIndex), typeof(int), typeof(SfImageEditor), 0);
        public static readonly BindableProperty EnableAutoSelectTextProperty = BindableProperty.Create(nameof(EnableAutoSelectText), typeof(bool), typeof(SfImageEditor), false);

        readonly List<(PenSettings Pen, SKPoint[] Points)> edits = new List<(PenSettings, SKPoint[])>();
        SKBitmap image;
        PenSettings pen;
        int loads;

        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;
        public event EventHandler<ImageSavingEventArgs> ImageSaving;
        public event EventHandler<ImageSavedEventArgs> ImageSaved;
        public event EventHandler<EndResetEventArgs> EndReset;

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public ToolbarSettings ToolbarSettings { get => (ToolbarSettings)GetValue(ToolbarSettingsProperty); set => SetValue(ToolbarSettingsProperty, value); }
        public int DefaultSelectedColorIndex { get => (int)GetValue(DefaultSelectedColorIndexProperty); set => SetValue(DefaultSelectedColorIndexProperty, value); }
        public bool EnableAutoSelectText { get => (bool)GetValue(EnableAutoSelectTextProperty); set => SetValue(EnableAutoSelectTextProperty, value); }

        // A Path takes the pen for the strokes that follow (DrawPath); a Circle is added at once,
        // centred on the image.
        public void AddShape(ShapeType shapeType, PenSettings settings)
        {
            if (shapeType == ShapeType.Path)
            {
                pen = settings ?? new PenSettings();
            }
            else
            {
                // A circle here is fixed at the image's centre with a quarter of the shorter side
                // as radius and cannot be moved or resized, unlike shapes in Syncfusion's editor,
                // which the user can select, drag and scale.
                edits.Add((settings ?? new PenSettings(), null));
            }
        }

        // Plays a stroke of the user's finger (image pixels) with the pen of the last AddShape(Path);
        // without one nothing is drawn.
        public void DrawPath(params Point[] points)
        {
            if (pen != null && points.Length > 0)
            {
                // Points are copied into the edit and keep the pen object, so later changes to
                // that PenSettings also change strokes already drawn.
                edits.Add((pen, points.Select(p => new SKPoint((float)p.X, (float)p.Y)).ToArray()));
            }
        }

        public void SetToolbarItemVisibility(string toolbarItemNames, bool isVisible)
        {
            var names = toolbarItemNames.Split(',').Select(n => n.Trim()).ToList();
            foreach (var item in ToolbarSettings.AllItems.Where(i => names.Contains(i.Name)))
            {
                item.IsVisible = isVisible;
            }
        }

        // Plays a tap on a visible toolbar item: ToolbarItemSelected, then the built-in action of
        // "Save" and "Reset".
        public void SelectToolbarItem(string name)
        {
            var item = ToolbarSettings.AllItems.FirstOrDefault(i => i.Name == name && i.IsVisible)
                ?? throw new ArgumentException("No visible toolbar item named " + name, nameof(name));
            ToolbarSettings.RaiseSelected(item);
            if (name == "Save")
            {
                Save();
            }
            else if (name == "Reset")
            {
                Reset();
            }
        }

        public void Reset()
        {
            edits.Clear();
            pen = null;
            EndReset?.Invoke(this, new EndResetEventArgs());
        }

        public void Save()
        {
            var bytes = Render();
            var args = new ImageSavingEventArgs { Stream = new MemoryStream(bytes) };
            ImageSaving?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            // The PNG goes to the user's pictures folder, or to the temp folder where the platform
            // reports none, under a name stamped to the millisecond, so quick repeated saves get
            // separate files.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetTempPath();
            }
            Directory.CreateDirectory(folder);
            var location = Path.Combine(folder, "ImageEditor_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
            File.WriteAllBytes(location, bytes);
            ImageSaved?.Invoke(this, new ImageSavedEventArgs { Location = location });
        }

        async void Load(ImageSource source)
        {
            // Each call takes a new number; Apply later keeps the bitmap only if no newer Source
            // has been set meanwhile, and otherwise disposes it. For example, setting Source twice
            // quickly keeps only the second image.
            int load = ++loads;
            SKBitmap bitmap = null;
            try
            {
                if (source is FileImageSource file && File.Exists(file.File))
                {
                    bitmap = SKBitmap.Decode(file.File);
                }
                else if (source is StreamImageSource streamSource && streamSource.Stream != null)
                {
                    using (var stream = await streamSource.Stream(CancellationToken.None))
                    {
                        bitmap = stream == null ? null : SKBitmap.Decode(stream);
                    }
                }
            }
            catch (IOException)
            {
                // An unreadable source leaves the editor without an image, as a missing one does.
            }
            void Apply()
            {
                if (load != loads)
                {
                    bitmap?.Dispose();
                    return;
                }
                image?.Dispose();
                image = bitmap;
                // A new Source drops all earlier shapes and strokes, and a source that fails to
                // decode leaves no image and raises no ImageLoaded.
                edits.Clear();
                if (image != null)
                {
                    ImageLoaded?.Invoke(this, new ImageLoadedEventArgs());
                }
            }
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Apply);
            }
            else
            {
                Apply();
            }
        }

        byte[] Render()
        {
            // Without an image the render takes the view's size, or 400 by 300 pixels when the
            // view has not been laid out; strokes are drawn at their image-pixel coordinates from
            // the top-left corner.
            int width = image?.Width ?? (Width > 0 ? (int)Width : 400);
            int height = image?.Height ?? (Height > 0 ? (int)Height : 300);
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(BackgroundColor.IsDefault ? SKColors.White : ToSkia(BackgroundColor));
                if (image != null)
                {
                    canvas.DrawBitmap(image, 0, 0);
                }
                foreach (var edit in edits)
                {
                    using (var paint = new SKPaint { Color = ToSkia(edit.Pen.Color), StrokeWidth = edit.Pen.StrokeWidth, Style = SKPaintStyle.Stroke, IsAntialias = true })
                    {
                        if (edit.Points == null)
                        {
                            canvas.DrawCircle(width / 2f, height / 2f, Math.Min(width, height) / 4f, paint);
                        }
                        else
                        {
                            // Polygon mode joins consecutive points with lines, so a stroke of one
                            // point draws nothing.
                            canvas.DrawPoints(SKPointMode.Polygon, edit.Points, paint);
                        }
                    }
                }
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data.ToArray();
                }
            }
        }

        static SKColor ToSkia(Color color)
        {
            // Color.Default has no real channels, so it is drawn as black; other colours scale
            // their 0 to 1 channels to bytes, e.g. 0.5 becomes 127.
            return color.IsDefault ? SKColors.Black : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
