using System.Globalization;
using System.Threading;
using Syncfusion.XForms.RichTextEditor;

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
