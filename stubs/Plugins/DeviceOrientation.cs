// Stand-in for Plugin.DeviceOrientation: the screen's orientation, portrait at start. A lock turns
// the screen to the locked orientation; Android's configuration changes (NotifyOrientationChange)
// turn it while unlocked. Each change raises OrientationChanged.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait,
        LandscapeFlipped,
        PortraitFlipped,
        LandscapeRight,
        PortraitDown
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientations Orientation { get; set; }
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations CurrentOrientation { get; }

        event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        void LockOrientation(DeviceOrientations orientation);

        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static IDeviceOrientation Current => DeviceOrientationImplementation.Instance;
    }

    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        internal static readonly DeviceOrientationImplementation Instance = new DeviceOrientationImplementation();

        bool locked;

        public DeviceOrientations CurrentOrientation { get; private set; } = DeviceOrientations.Portrait;

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public void LockOrientation(DeviceOrientations orientation)
        {
            locked = true;
            // The screen turns at once here, raising OrientationChanged if the orientation
            // changed; on Android the plugin sets the activity's requested orientation and the
            // system turns the screen.
            Turn(orientation);
        }

        public void UnlockOrientation()
        {
            locked = false;
        }

        public static void NotifyOrientationChange(Android.Content.Res.Orientation orientation, bool notify)
        {
            if (!Instance.locked && orientation != Android.Content.Res.Orientation.Undefined)
            {
                Instance.Turn(orientation == Android.Content.Res.Orientation.Landscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait, notify);
            }
        }

        void Turn(DeviceOrientations orientation, bool notify = true)
        {
            if (orientation != CurrentOrientation)
            {
                CurrentOrientation = orientation;
                if (notify)
                {
                    OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = orientation });
                }
            }
        }
    }
}
