// Stand-in for SkiaSharp's SKCanvasView (SkiaSharp.Views.Forms): a view the app draws on.
// InvalidateSurface raises PaintSurface at once with a real SkiaSharp surface of CanvasSize and
// keeps what was drawn in LastFrame. SendTouch plays a finger on the view: Touch is raised when
// EnableTouchEvents is on. Sizes are in the view's units.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released
    }

    public enum SKTouchDeviceType
    {
        Touch,
        Mouse
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKTouchDeviceType deviceType, SKPoint location, bool inContact)
        {
            ActionType = type;
            DeviceType = deviceType;
            Location = location;
        }

        public SKTouchAction ActionType { get; }

        public SKTouchDeviceType DeviceType { get; }

        public SKPoint Location { get; }

        public bool Handled { get; set; }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
        }

        public SKSurface Surface { get; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        // The laid-out size, else the requested size, else the screen's.
        public SKSize CanvasSize => new SKSize((float)Side(Width, WidthRequest, true), (float)Side(Height, HeightRequest, false));

        // The picture the last PaintSurface drew.
        public SKImage LastFrame { get; private set; }

        static double Side(double laidOut, double requested, bool width)
        {
            if (laidOut > 0 || requested > 0)
            {
                return laidOut > 0 ? laidOut : requested;
            }
            try
            {
                var screen = Device.Info.ScaledScreenSize;
                return width ? screen.Width : screen.Height;
            }
            catch (InvalidOperationException)
            {
                return 360;
            }
        }

        public void InvalidateSurface()
        {
            var size = CanvasSize;
            var info = new SKImageInfo(Math.Max(1, (int)size.Width), Math.Max(1, (int)size.Height));
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                LastFrame?.Dispose();
                LastFrame = surface.Snapshot();
            }
        }

        // A touch at a point of the canvas; returns whether a handler marked it handled.
        public bool SendTouch(SKTouchAction action, SKPoint location, SKTouchDeviceType deviceType = SKTouchDeviceType.Touch)
        {
            if (!EnableTouchEvents)
            {
                return false;
            }
            var args = new SKTouchEventArgs(0, action, deviceType, location, action == SKTouchAction.Pressed || action == SKTouchAction.Moved);
            Touch?.Invoke(this, args);
            return args.Handled;
        }
    }
}
