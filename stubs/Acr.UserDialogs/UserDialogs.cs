// Stand-in for Acr.UserDialogs: the toast shown around a file download. Nothing is drawn here, so
// each toast is written to standard output.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig config);
    }

    public enum ToastPosition
    {
        Bottom,
        Top
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public TimeSpan Duration { get; private set; } = TimeSpan.FromSeconds(3);

        public ToastPosition Position { get; private set; }

        public Color BackgroundColor { get; private set; }

        public Color MessageTextColor { get; private set; }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }

        public ToastConfig SetPosition(ToastPosition position)
        {
            Position = position;
            return this;
        }

        public ToastConfig SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            return this;
        }

        public ToastConfig SetMessageTextColor(Color color)
        {
            MessageTextColor = color;
            return this;
        }
    }

    public class UserDialogs : IUserDialogs, IDisposable
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        public static void Init(Android.App.Activity activity)
        {
        }

        public IDisposable Toast(ToastConfig config)
        {
            Console.WriteLine("TOAST: " + config.Message);
            return this;
        }

        // Dismissing a toast: it is already gone.
        public void Dispose()
        {
        }
    }
}
