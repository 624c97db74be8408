using System.Resources;

namespace Syncfusion.XForms.RichTextEditor
{
    /// <summary>
    /// Represents the resource manager class for RichTextEditor component.
    /// </summary>
    internal class RTEResourceManager
    {
        /// <summary>
        /// Sets the specified resource manager to hold colleciton of localized RichTextEditor resource 
        /// collection.
        /// </summary>
        public static ResourceManager Manager { get; set; }
    }
}
