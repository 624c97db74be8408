/*
 * Holds one alignment option's icon character and its display label.
 */
namespace Syncfusion.XForms.RichTextEditor
{
    class AlignmentButtonDataSource
    {
        public string IconText { get; set; }

        public string Text { get; set; }
    }
}
