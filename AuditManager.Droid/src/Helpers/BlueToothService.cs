/*
 * Android implementation of the shared Bluetooth interface, registered with the Xamarin.Forms
 * dependency service so shared code can resolve it. It lists the names of devices already paired
 * with the default adapter, and sends text to one of them, picked by name, over an RFCOMM socket.
 * Each call gets the adapter itself and disposes it afterwards, so no state is kept between calls.
 */
using Android.Bluetooth;
using Java.IO;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(AuditManager.Droid.Helpers.BlueToothService))]

namespace AuditManager.Droid.Helpers
{
    public class BlueToothService : Interfaces.IBlueToothService
    {
        public IList<string> GetDeviceList()
        {
            // The null-conditional call makes this return null, not an empty list, when the device
            // has no Bluetooth adapter.
            using (var adapter = BluetoothAdapter.DefaultAdapter)
                return adapter?.BondedDevices.Select(i => i.Name).ToList();
        }

        public Task Print(string deviceName, string text)
        {
            BufferedReader bufferedReader = null;
            BufferedWriter bufferedWriter = null;
            using (var adapter = BluetoothAdapter.DefaultAdapter)
            {
                // Picks the first paired device whose name equals deviceName exactly; if names
                // repeat, only the first match is used.
                var device = adapter?.BondedDevices.Where(bd => bd?.Name == deviceName).FirstOrDefault();
                try
                {
                    using (var socket = device?.CreateRfcommSocketToServiceRecord(UUID.FromString("00001101-0000-1000-8000-00805f9b34fb")))
                    {
                        socket?.Connect();
                        bufferedReader = new BufferedReader(new InputStreamReader(socket.InputStream));
                        bufferedWriter = new BufferedWriter(new OutputStreamWriter(socket.OutputStream));

                        bufferedWriter.Write(text);
                        bufferedWriter.Flush();
                        // Blocks the calling thread for one second after flushing and before the
                        // streams and socket are closed.
                        Thread.Sleep(1000);

                        bufferedReader.Ready();
                        bufferedReader.Skip(0);
                        bufferedReader.Close();
                        bufferedWriter.Close();
                        socket.Close();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Runs synchronously; the task it returns is already complete.
            return Task.CompletedTask;
        }
    }
}
