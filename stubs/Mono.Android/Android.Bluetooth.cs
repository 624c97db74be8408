// Stand-in for Android.Bluetooth (Mono.Android): the phone's adapter. Paired devices are the names
// in the BLUETOOTH_PAIRED_DEVICES environment variable (separated by ';'), none if unset. A socket
// to a paired device takes what is written to it; on close it is written to standard output as
// "BLUETOOTH <device>: <text>". The device sends nothing back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter => new BluetoothAdapter();

        public ICollection<BluetoothDevice> BondedDevices =>
            (System.Environment.GetEnvironmentVariable("BLUETOOTH_PAIRED_DEVICES") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(name => new BluetoothDevice(name))
                .ToList();
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this);
        }
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        readonly BluetoothDevice device;
        readonly MemoryStream sent = new MemoryStream();
        bool closed;

        internal BluetoothSocket(BluetoothDevice device)
        {
            this.device = device;
        }

        public Stream InputStream { get; } = new MemoryStream();

        public Stream OutputStream => new SentStream(sent);

        public void Connect()
        {
        }

        public void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            if (sent.Length > 0)
            {
                Console.WriteLine("BLUETOOTH " + device.Name + ": " + Encoding.UTF8.GetString(sent.ToArray()));
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        // Writes reach the socket's buffer; closing the stream leaves the buffer to the socket.
        sealed class SentStream : Stream
        {
            readonly MemoryStream target;

            public SentStream(MemoryStream target)
            {
                this.target = target;
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => target.Length;

            public override long Position
            {
                get => target.Length;
                set => throw new NotSupportedException();
            }

            public override void Flush()
            {
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count)
            {
                target.Write(buffer, offset, count);
            }
        }
    }
}
