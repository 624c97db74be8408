/*
 * Supplies the editor's culture on Android by returning the current thread's UI culture,
 * registered through the Xamarin.Forms dependency service.
 */
using System.Globalization;
using System.Threading;
using Syncfusion.XForms.RichTextEditor;

[assembly: Xamarin.Forms.Dependency(typeof(Syncfusion.XForms.Android.RichTextEditor.AndroidResource))]

namespace Syncfusion.XForms.Android.RichTextEditor
{
    internal class AndroidResource : IResource
    {
        public CultureInfo GetCulture()
        {
            return Thread.CurrentThread.CurrentUICulture;
        }
    }
}
