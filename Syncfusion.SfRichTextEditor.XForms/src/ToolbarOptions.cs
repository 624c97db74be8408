namespace Syncfusion.XForms.RichTextEditor
{
    using System;

    /// <summary>
    /// Defines the effect of triggering events.
    /// </summary>
    [Flags]
    public enum ToolbarOptions
    {
        /// <summary>
        /// Represents the to focus (or) trigger all toolbar items.
        /// </summary>
        All = 0,

        // The same value as All: no options picked means the default toolbar.
        None = 0,

        /// <summary>
        /// Represents the to focus (or) trigger bold toolbar item.
        /// </summary>
        Bold = 1,

        /// <summary>
        /// Represents the to focus (or) trigger italic toolbar item.
        /// </summary>
        Italic = 2,

        /// <summary>
        /// Represents the to focus (or) trigger underline toolbar item.
        /// </summary>
        Underline = 4,

        /// <summary>
        /// Represents the to focus (or) trigger font color toolbar item.
        /// </summary>
        FontColor = 8,

        /// <summary>
        /// Represents the to focus (or) trigger highlight color toolbar item.
        /// </summary>
        HighlightColor = 16,

        /// <summary>
        /// Represents the to focus (or) trigger font size toolbar item.
        /// </summary>
        FontSize = 64,

        /// <summary>
        /// Represents the to focus (or) trigger align toolbar item.
        /// </summary>
        Alignment = 128,

        /// <summary>
        /// Represents the to focus (or) trigger paragraph format toolbar item.
        /// </summary>
        ParagraphFormat = 256,

        /// <summary>
        /// Represents the to focus (or) trigger increase indent toolbar item.
        /// </summary>
        IncreaseIndent = 512,

        /// <summary>
        /// Represents the to focus (or) trigger decrease indent toolbar item.
        /// </summary>
        DecreaseIndent = 1024,

        /// <summary>
        /// Represents the to focus (or) trigger clear format toolbar item.
        /// </summary>
        ClearFormat = 2048,

        /// <summary>
        /// Represents the to focus (or) trigger bullet list toolbar item.
        /// </summary>
        BulletList = 4096,

        /// <summary>
        /// Represents the to focus (or) trigger number list toolbar item.
        /// </summary>
        NumberList = 8192,

        /// <summary>
        /// Represents the to focus (or) trigger hyperlink toolbar item.
        /// </summary>
        Hyperlink = 16384,

        /// <summary>
        /// Represents the to focus (or) trigger undo toolbar item.
        /// </summary>
        Undo = 32768,

        /// <summary>
        /// Represents the to focus (or) trigger redo toolbar item.
        /// </summary>
        Redo = 65536
    }
}
