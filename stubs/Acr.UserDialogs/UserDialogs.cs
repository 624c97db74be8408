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
        Bottom
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            return this;
        }

        public ToastConfig SetPosition(ToastPosition position)
        {
            return this;
        }

        public ToastConfig SetBackgroundColor(Color color)
        {
            return this;
        }

        public ToastConfig SetMessageTextColor(Color color)
        {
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
