// Stand-in for Plugin.DeviceInfo: this machine as the device. The id is made once and kept in
// device_id in the app data folder; the name is the machine name.
using System;
using System.IO;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }

        string DeviceName { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static Abstractions.IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    class DeviceInfoImplementation : Abstractions.IDeviceInfo
    {
        public string Id
        {
            get
            {
                var path = Path.Combine(AppData.Folder(), "device_id");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }

        public string DeviceName => Environment.MachineName;
    }
}
