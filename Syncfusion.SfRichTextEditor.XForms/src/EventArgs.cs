using System;

namespace Syncfusion.XForms.RichTextEditor
{
    /// <summary>
    /// Signifies textchanged event argument
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Get or sets the value of editor text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Constructor for text changed event argument
        /// </summary>
        /// <param name="text">Text value</param>
        public TextChangedEventArgs(string text)
        {
            // Holds the editor text at the time the event was raised.
            Text = text;
        }

    }
    /// <summary>
    /// Signifies Formatchanged event argument
    /// </summary>
    public class FormatChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the value of Format status
        /// </summary>
        public SfToolbarStatus Formats { get; set; }

        /// <summary>
        /// Constructor for  format changed event argument
        /// </summary>
        /// <param name="formats"> formats value</param>
        public FormatChangedEventArgs(SfToolbarStatus formats)
        {
            // Holds the toolbar format state reported with the event.
            Formats = formats;
        }
    }
    /// <summary>
    /// Signifies Hyperlinkselected event argument
    /// </summary>
    public class HyperlinkSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the value of hyperlink URl
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Gets or sets the value of hyperlink Display Text
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Constructor for hyperlink selected event argument
        /// </summary>
        /// <param name="link">hyperlink value</param>
        /// <param name="titletext">titletext value</param>
        public HyperlinkSelectedEventArgs(string link, string titletext)
        {
            // Carries the link target and display text exactly as given, with no validation.
            URL = link;
            DisplayText = titletext;
        }
    }
}
