namespace Syncfusion.XForms.RichTextEditor
{
    using System;
    /// <summary>
    /// Enum ParagraphFormat
    /// </summary>
    internal enum ParagraphFormat
    {
        /// <summary>
        /// The heading1
        /// </summary>
        Heading1,

        /// <summary>
        /// The heading2
        /// </summary>
        Heading2,

        /// <summary>
        /// The heading3
        /// </summary>
        Heading3,

        /// <summary>
        /// The heading4
        /// </summary>
        Heading4,

        /// <summary>
        /// The code
        /// </summary>
        Code,

        /// <summary>
        /// The quotation
        /// </summary>
        Quotation,

        /// <summary>
        /// The paragraph
        /// </summary>
        Paragraph,
    }
}
