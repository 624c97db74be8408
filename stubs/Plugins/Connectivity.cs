// Stand-in for Plugin.Connectivity: whether the device is online. The start state comes from the
// setting AUDITMANAGER_CONNECTED ("false" or "0" = offline; online otherwise); tests change it
// with CrossConnectivity.SetConnected, which raises ConnectivityChanged as a network change would.
// The event's args type is Xamarin.Essentials' (the app imports both namespaces).
using System;
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }

        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static IConnectivity Current => current;

        public static void SetConnected(bool connected)
        {
            current.SetConnected(connected);
        }
    }

    class ConnectivityImplementation : IConnectivity
    {
        static readonly string Start = Environment.GetEnvironmentVariable("AUDITMANAGER_CONNECTED");

        public bool IsConnected { get; private set; } = Start != "0" && !string.Equals(Start, "false", StringComparison.OrdinalIgnoreCase);

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public void SetConnected(bool connected)
        {
            if (connected != IsConnected)
            {
                IsConnected = connected;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs());
            }
        }
    }
}
