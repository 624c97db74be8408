// Stand-in for Android.Views and Android.Views.InputMethods (Mono.Android): windows, menu items,
// the base view and the soft keyboard manager. Nothing is drawn.
using System;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public enum WindowFeatures
    {
        ActionBar = 8
    }

    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId)
        {
            // Always true here; Android returns whether the feature is supported.
            return true;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IContextMenu
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => Context?.Resources ?? Android.App.Application.Context.Resources;

        public int Height { get; set; }

        public bool RequestFocus()
        {
            // Always true here; Android returns false when the view cannot take focus.
            return true;
        }

        protected virtual void OnCreateContextMenu(IContextMenu menu)
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags
    {
        Forced = 2
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }

    // The soft keyboard: there is none to show.
    public class InputMethodManager : Java.Lang.Object
    {
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }
}
