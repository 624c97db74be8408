// Stand-in for Java.IO, Java.Util and Android.Net (Mono.Android): files, readers and writers over
// streams, locale, UUID and URIs.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }

    public abstract class Reader : Java.Lang.Object
    {
        public abstract void Close();
    }

    public abstract class Writer : Java.Lang.Object
    {
        public abstract void Write(string str);

        public abstract void Flush();

        public abstract void Close();
    }

    public class InputStreamReader : Reader
    {
        internal readonly StreamReader reader;

        public InputStreamReader(Stream stream)
        {
            reader = new StreamReader(stream, Encoding.UTF8);
        }

        public override void Close()
        {
            reader.Dispose();
        }
    }

    public class OutputStreamWriter : Writer
    {
        readonly StreamWriter writer;

        public OutputStreamWriter(Stream stream)
        {
            writer = new StreamWriter(stream, new UTF8Encoding(false));
        }

        public override void Write(string str)
        {
            writer.Write(str);
        }

        public override void Flush()
        {
            writer.Flush();
        }

        public override void Close()
        {
            writer.Dispose();
        }
    }

    public class BufferedReader : Reader
    {
        readonly InputStreamReader inner;

        public BufferedReader(Reader reader)
        {
            // Only an InputStreamReader is accepted; any other Reader throws InvalidCastException,
            // while Java wraps any Reader.
            inner = (InputStreamReader)reader;
        }

        public bool Ready()
        {
            return inner.reader.Peek() >= 0;
        }

        public long Skip(long n)
        {
            // A negative n returns 0 here; Java's BufferedReader throws IllegalArgumentException.
            long skipped = 0;
            while (skipped < n && inner.reader.Read() >= 0)
            {
                skipped++;
            }
            return skipped;
        }

        public override void Close()
        {
            inner.Close();
        }
    }

    /// <summary>
    /// Holds no buffer: each call passes straight to the inner writer, unlike Java's
    /// BufferedWriter, which buffers until flushed or full.
    /// </summary>
    public class BufferedWriter : Writer
    {
        readonly Writer inner;

        public BufferedWriter(Writer writer)
        {
            inner = writer;
        }

        public override void Write(string str)
        {
            inner.Write(str);
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override void Close()
        {
            inner.Close();
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly string name;

        Locale(string name)
        {
            this.name = name;
        }

        // The device locale is the process culture, in Java's "ll_CC" form ("en_US" if none).
        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                return new Locale(culture.Name == "" ? "en_US" : culture.Name.Replace('-', '_'));
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name)
        {
            // Guid.Parse also takes forms Java rejects, such as braces or no hyphens, and throws
            // FormatException where Java throws IllegalArgumentException.
            return new UUID(Guid.Parse(name));
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
