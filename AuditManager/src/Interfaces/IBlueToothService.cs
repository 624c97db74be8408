/*
 * Lists Bluetooth device names and asynchronously sends text to print on a named device.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    public interface IBlueToothService
    {
        IList<string> GetDeviceList();
        Task Print(string deviceName, string text);
    }
}
