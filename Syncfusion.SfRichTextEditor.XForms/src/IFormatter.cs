namespace Syncfusion.XForms.RichTextEditor
{
    #region Namespace
    using System;
    using Xamarin.Forms;
    using System.Security;
    #endregion
    /// <summary>
    /// Defines the interface for formatter.
    /// </summary>
    [SecuritySafeCritical]
    interface IFormatter
    {
        /// <summary>
        /// Determines whether load data.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="data">string data.</param>
        [SecuritySafeCritical]
        void LoadData(object nativeObject, string data);

        /// <summary>
        /// Determines whether toggle bold.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ToggleBold(object nativeObject);

        /// <summary>
        /// Determines whether toggle italic.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ToggleItalic(object nativeObject);

        /// <summary>
        /// Determines whether toggle underline.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ToggleUnderline(object nativeObject);

        /// <summary>
        /// Determines whether toggle numbered list.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ToggleNumberedList(object nativeObject);

        /// <summary>
        /// Determines whether toggle bullete list.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ToggleBulletList(object nativeObject);

        /// <summary>
        /// Determines whether set paragraph format.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="heading">heading.</param>
        [SecuritySafeCritical]
        void SetParagraphFormat(object nativeObject, string heading);

        /// <summary>
        /// Determines whether clear format.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void ClearFormat(object nativeObject);

        /// <summary>
        /// Determines whether set font size.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="fontSize">fontsize.</param>
        [SecuritySafeCritical]
        void SetFontSize(object nativeObject, string fontSize);

        /// <summary>
        /// Determines whether set font color.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="color">color.</param>
        [SecuritySafeCritical]
        void SetFontColor(object nativeObject, string color);

        /// <summary>
        /// Determines whether highlight color.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="color">color.</param>
        [SecuritySafeCritical]
        void HighlightColor(object nativeObject, string color);

        /// <summary>
        /// Determines whether align left.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void AlignLeft(object nativeObject);

        /// <summary>
        /// Determines whether align center.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void AlignCenter(object nativeObject);

        /// <summary>
        /// Determines whether align right.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void AlignRight(object nativeObject);

        /// <summary>
        /// Determines whether align full.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void AlignFull(object nativeObject);

        /// <summary>
        /// Determines whether increase indent.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void IncreaseIndent(object nativeObject);

        /// <summary>
        /// Determines whether decrease indent.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        [SecuritySafeCritical]
        void DecreaseIndent(object nativeObject);

        /// <summary>
        /// Determines the focus.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void Focus(object nativeObject);

        /// <summary>
        /// Determines the unfocus.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void Unfocus(object nativeObject);

        /// <summary>
        /// Determines the place holder.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="data">data</param>
        void PlaceHolder(object nativeObject, string data);

        /// <summary>
        /// Determines Undo.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void Undo(object nativeObject);

        /// <summary>
        /// Determines Redo.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void Redo(object nativeObject);

        /// <summary>
        /// Enable RTL.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="data">Boolean Argument</param>
        void EnableRTL(object nativeObject, bool data);

        /// <summary>
        /// Insert hyperlink.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="url">string Argument</param>
        /// <param name="text">string Argument</param>
        void InsertHyperlink(object nativeObject, string url, string text);

        /// <summary>
        /// Edit hyperlink.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="url">string Argument</param>
        /// <param name="text">string Argument</param>
        void EditHyperlink(object nativeObject, string url, string text);

        /// <summary>
        /// Determines the read only.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="data">data</param>
        void ReadOnly(object nativeObject, bool data);

        /// <summary>
        /// Sets the background color.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        /// <param name="color">color.</param>
        void BackgroundColor(object nativeObject, string color);

        /// <summary>
        /// Preserve the cursor range
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void PreserveRange(object nativeObject);

        /// <summary>
        /// Remove hyperlink.
        /// </summary>
        /// <param name="nativeObject">Native Object</param>
        void RemoveHyperlink(object nativeObject);
    }
}
