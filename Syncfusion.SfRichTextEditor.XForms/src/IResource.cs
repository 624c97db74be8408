/*
 * Declares a single-method contract that supplies a CultureInfo to callers.
 */
namespace Syncfusion.XForms.RichTextEditor
{
    using System.Globalization;

    internal interface IResource
    {
        CultureInfo GetCulture();
    }
}
