// Stand-in for Plugin.Vibrate: there is no motor to drive, so vibrating does nothing.
using System;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan duration);
    }
}

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static Abstractions.IVibrate Current { get; } = new VibrateImplementation();
    }

    class VibrateImplementation : Abstractions.IVibrate
    {
        public void Vibration(TimeSpan duration)
        {
        }
    }
}
