/*
 * Builds and runs the rich text editor's formatting toolbar. InitializeParentToolbar reads the
 * ToolbarOptions flags and creates one toolbar item for each enabled feature, wiring each click to
 * an editor command such as ToggleBold, SetFontSize or InsertHyperlink. Secondary choices live in
 * one shared sub-toolbar that is built on first need and filtered by ParentGroup ("color",
 * "align", "hyperlink"). toolbarParent records which button opened it, so a swatch click knows
 * whether to set the font or the highlight color. On UWP, combo boxes and ColorGridForDesktop
 * panels replace the pickers and color sub-toolbar, and UpdateToolbar pushes each SfToolbarStatus
 * back into the controls on the main thread.
 */
namespace Syncfusion.XForms.RichTextEditor
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Specialized;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Windows.Input;
    using Syncfusion.XForms.Buttons;
    using Syncfusion.XForms.ComboBox;
    using Syncfusion.XForms.PopupLayout;
    using Xamarin.Forms;

    /// <summary>
    /// ToolbarHelper class
    /// </summary>
    internal class ToolbarHelper
    {
        #region Fields

        #region Private Fields

        /// <summary>
        /// Font family used by every icon button, chosen per platform. The glyph strings below are
        /// code points drawn with this family, so they must stay in step with it.
        /// </summary>
        private string Font = Device.RuntimePlatform == "iOS" ? "Font Stepprogress icon" 
            : Device.RuntimePlatform == "Android" ? "SfRTE_Font_Fabric.ttf#" : "ms-appx:///Syncfusion.SfRichTextEditor.XForms.UWP/V3 Font Xamarin iOS uwp.ttf# V3 Font Xamarin iOS uwp";
        /// <summary>
        /// Light gray that CreatePickerStyle applies to the picker header and button backgrounds
        /// before more specific colors are assigned there.
        /// </summary>
        private readonly Color GRAY_COLOR = Color.FromHex("#FAFAFA");
        private readonly Color TEXT_COLOR = Color.FromHex("#DE333333");
        /// <summary>
        /// Background for the Checked visual state of toggle buttons (see ApplyVSMToButton), and
        /// for a color button whose current color is not the default (UpdateFontColor,
        /// UpdateBackColor).
        /// </summary>
        private readonly Color TOGGLE_COLOR = Color.FromRgb(227, 227, 227);
        /// <summary>
        /// Names given to toolbar items. HYPERLINK_ID also serves as the ParentGroup of the
        /// sub-toolbar link actions, so it must equal the "hyperlink" group string passed to
        /// ShowToolbarItems.
        /// </summary>
        private readonly string BOLD_ID = "bold";
        private readonly string ITALIC_ID = "italic";
        private readonly string UNDERLINE_ID = "underline";
        private readonly string FONTCOLOR_ID = "fontcolor";
        private readonly string BACKCOLOR_ID = "backcolor";
        private readonly string FONTSIZE_ID = "fontsize";
        private readonly string FONTSTYLE_ID = "fontstyle";
        private readonly string ALIGNMENT_ID = "alignment";
        private readonly string UNORDEREDLIST_ID = "unorderedlist";
        private readonly string ORDEREDLIST_ID = "orderedlist";
        private readonly string HYPERLINK_ID = "hyperlink";
        /// <summary>
        /// Icon glyphs, one per command. Android uses different code points from the other
        /// platforms for the same command, so each pair has to match the font chosen in Font. Undo
        /// and Redo use one code point on every platform.
        /// </summary>
        private readonly string Bold = Device.RuntimePlatform == "Android" ? "\uE701" : "\uE703";
        private readonly string Italic = Device.RuntimePlatform == "Android" ? "\uE708" : "\uE709";
        private readonly string Underline = Device.RuntimePlatform == "Android" ? "\uE70D" : "\uE705";
        private readonly string Close = Device.RuntimePlatform == "Android" ? "\uE70E" : "\uE70E";
        private readonly string FontColor = Device.RuntimePlatform == "Android" ? "\uE70A" : "\uE707";
        private readonly string BackColor = Device.RuntimePlatform == "Android" ? "\uE70C" : "\uE702";
        private readonly string LeftAlignment = Device.RuntimePlatform == "Android" ? "\uE703" : "\uE704";
        private readonly string RightAlignment = Device.RuntimePlatform == "Android" ? "\uE707" : "\uE706";
        private readonly string CenterAlignment = Device.RuntimePlatform == "Android" ? "\uE705" : "\uE70C";
        private readonly string Justify = Device.RuntimePlatform == "Android" ? "\uE700" : "\uE701";
        private readonly string BulletList = Device.RuntimePlatform == "Android" ? "\uE706" : "\uE708";
        private readonly string NumberList = Device.RuntimePlatform == "Android" ? "\uE704" : "\uE70A";
        private readonly string IncreaseIndent = Device.RuntimePlatform == "Android" ? "\uE70F" : "\uE711";
        private readonly string DecreaseIndent = Device.RuntimePlatform == "Android" ? "\uE710" : "\uE70F";
        private readonly string ClearFormat = Device.RuntimePlatform == "Android" ? "\uE711" : "\uE710";
        private readonly string Undo = "\uE717";
        private readonly string Redo = "\uE718";
        private readonly string Hyperlink = Device.RuntimePlatform == "Android" ? "\uE709" : "\uE70B";
        /// <summary>
        /// Main toolbar items. Each stays null when its ToolbarOptions flag is off, so the Update
        /// methods check for null before touching one.
        /// </summary>
        private SfToolbarItem boldButton;
        private SfToolbarItem italicButton;
        private SfToolbarItem underlineButton;
        private SfToolbarItem alignmentButton;
        private SfToolbarItem increaseIndentButton;
        private SfToolbarItem decreaseIndentButton;
        private SfToolbarItem clearFormatButton;
        private SfToolbarItem bulletListButton;
        private SfToolbarItem numberListButton;
        private SfToolbarItem fontSizeButton;
        private SfToolbarItem fontStyleButton;
        private SfToolbarItem UndoButton;
        private SfToolbarItem RedoButton;
        private SfToolbarItem hyperlinkButton;
        /// <summary>
        /// UWP-only combo boxes that stand in for the picker buttons and the alignment sub-toolbar;
        /// they stay null on other platforms.
        /// </summary>
        private SfComboBoxExt fontSizeCombobox;
        private SfComboBoxExt fontStylecombobox;
        private SfComboBoxExt alignmentCombobox;
        /// <summary>
        /// Dialog pickers behind the font size and paragraph format buttons on non-UWP platforms;
        /// they stay null on UWP.
        /// </summary>
        internal Syncfusion.SfPicker.XForms.SfPicker sizePicker;
        internal Syncfusion.SfPicker.XForms.SfPicker stylePicker;
        /// <summary>
        /// Color buttons. UpdateFontColor and UpdateBackColor set Border.BorderColor to the current
        /// color, and SetColorBorder later reads it to outline the matching swatch.
        /// </summary>
        private SfButtonItemExt fontColorButton;
        private SfButtonItemExt backcolorButton;
        
        private SfToolbar toolbar;
        private SfRichTextEditor richTextEditor;
        private SfToolbarContainer toolbarContainer;
        /// <summary>
        /// Which control last opened the sub-toolbar or a color panel: "FontColor", "BgColor",
        /// "Alignment" or "hyperlink". Colorbtn_Clicked and DefaultButton_Clicked apply a font
        /// color only for "FontColor" and a highlight color for every other value, including null.
        /// </summary>
        private string toolbarParent;
        /// <summary>
        /// UWP color panels. Each is created on the first click of its color button and is only
        /// shown or hidden after that.
        /// </summary>
        internal ColorGridForDesktop FontColorGrid = null;
        internal ColorGridForDesktop BackColorGrid = null;
        /// <summary>
        /// Popup for entering a link's URL and display text, built in InitializeParentToolbar only
        /// when hyperlinks are enabled. The two entries are its content, and InsertHyperlink reads
        /// them.
        /// </summary>
        internal SfPopupLayout HyperlinkLayout;
        internal SfPopupLayout EditLinkLayout;
        internal Entry HyperLinkTextEntry;
        internal Entry HyperLinkUrlEntry;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the toolbar, editor and container. The toolbar items are created by
        /// InitializeParentToolbar, not here.
        /// </summary>
        internal ToolbarHelper(SfToolbar toolbar, SfRichTextEditor editor, SfToolbarContainer toolbarContainer)
        {
            this.toolbar = toolbar;
            this.richTextEditor = editor;
            this.toolbarContainer = toolbarContainer;
        }
        #endregion

        #region Internal Methods

        #region ParentToolbar

        /// <summary>
        /// Creates the main toolbar items in a fixed order, one block per ToolbarOptions flag.
        /// CreateToolbarItem and the other creators append each item when the editor flows left to
        /// right and insert it at index 0 when it flows right to left, so the visual order
        /// reverses. The UWP combo boxes are always appended. Every item starts enabled or disabled
        /// according to ReadOnly.
        /// </summary>
        internal void InitializeParentToolbar(ToolbarOptions toolbarOptionsValue, SfToolbar toolbar)
        {
            // Bold, italic and underline are checkable. ApplyVSMToButton gives them a Checked
            // visual state, which UpdateToolbarItem drives from the editor status.
            if (this.CanCreateToolbarItem(ToolbarOptions.Bold, toolbarOptionsValue))
            {
                this.boldButton = this.CreateToolbarItem(this.Bold, "Text");
                AutomationProperties.SetIsInAccessibleTree(this.boldButton.Button, true);
                this.boldButton.Button.AutomationId = RTEResources.Sfrte_boldbutton;
                this.boldButton.Clicked += this.BoldButton_Clicked;              
                this.boldButton.Name = this.BOLD_ID;
                this.ApplyVSMToButton(this.boldButton.Button);
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.Italic, toolbarOptionsValue))
            {
                this.italicButton = this.CreateToolbarItem(this.Italic, "Text");
                AutomationProperties.SetIsInAccessibleTree(this.italicButton.Button, true);
                this.italicButton.Button.AutomationId = RTEResources.Sfrte_italicbutton;
                this.italicButton.Clicked += this.ItalicButton_Clicked;
                this.italicButton.Name = this.ITALIC_ID;
                this.ApplyVSMToButton(this.italicButton.Button);
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.Underline, toolbarOptionsValue))
            {
                this.underlineButton = this.CreateToolbarItem(this.Underline, "Text");
                AutomationProperties.SetIsInAccessibleTree(this.underlineButton.Button, true);
                this.underlineButton.Button.AutomationId = RTEResources.Sfrte_underlinebutton;
                this.underlineButton.Clicked += this.UnderlineButton_Clicked;
                this.underlineButton.Name = this.UNDERLINE_ID;
                this.ApplyVSMToButton(this.underlineButton.Button);
            }

            // The color buttons open a swatch panel instead of applying a format, so they get no
            // checked state. DisableButton here only matches their enabled look to ReadOnly.
            if (this.CanCreateToolbarItem(ToolbarOptions.FontColor, toolbarOptionsValue))
            {
                this.fontColorButton = this.CreateColorbutton(this.FontColor, "Color");
                AutomationProperties.SetIsInAccessibleTree(this.fontColorButton.Button, true);
                this.fontColorButton.Button.AutomationId = RTEResources.Sfrte_fontcolorbutton;                
                this.fontColorButton.Clicked += this.FontColorButton_Clicked;
                this.fontColorButton.Name = this.FONTCOLOR_ID;
                this.DisableButton(this.fontColorButton.Button);
            }
            
            if (this.CanCreateToolbarItem(ToolbarOptions.HighlightColor, toolbarOptionsValue))
            {
                this.backcolorButton = this.CreateColorbutton(this.BackColor, "Color");
                AutomationProperties.SetIsInAccessibleTree(this.backcolorButton.Button, true);
                this.backcolorButton.Button.AutomationId = RTEResources.Sfrte_backcolorbutton;
                this.backcolorButton.GroupName = "Color";
                this.backcolorButton.Clicked += this.BackcolorButton_Clicked;
                this.backcolorButton.Name = this.BACKCOLOR_ID;
                this.DisableButton(this.backcolorButton.Button);
            }

            // UWP gets a combo box; other platforms get a text button that opens a dialog picker.
            // Either one carries the FONTSIZE_ID name.
            if (this.CanCreateToolbarItem(ToolbarOptions.FontSize, toolbarOptionsValue))
            {
                if (Device.RuntimePlatform != "UWP")
                {
                    this.CreateFontSizeItem();
                    this.fontSizeButton.Name = this.FONTSIZE_ID;
                }
                else
                {
                    this.CreateFontSizeItemforUWP();
                    this.fontSizeCombobox.Name = this.FONTSIZE_ID;
                }
            }

            // Same split as font size: a combo box on UWP, a text button plus a dialog picker
            // elsewhere, with FONTSTYLE_ID as the name.
            if (this.CanCreateToolbarItem(ToolbarOptions.ParagraphFormat, toolbarOptionsValue))
            {
                if (Device.RuntimePlatform != "UWP")
                {
                    this.CreateFontStylesItem();
                    this.fontStyleButton.Name = this.FONTSTYLE_ID;
                }
                else
                {
                    this.CreateFontStyleItemforUWP();
                    this.fontStylecombobox.Name = this.FONTSTYLE_ID;
                }
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.BulletList, toolbarOptionsValue))
            {
                this.bulletListButton = this.CreateToolbarItem(this.BulletList, "List");
                AutomationProperties.SetIsInAccessibleTree(this.bulletListButton.Button, true);
                this.bulletListButton.Button.AutomationId = RTEResources.Sfrte_bulletlistbutton;
                this.bulletListButton.Clicked += this.BulletListButton_Clicked;
                this.bulletListButton.Name = this.UNORDEREDLIST_ID;
                this.ApplyVSMToButton(this.bulletListButton.Button);
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.NumberList, toolbarOptionsValue))
            {
                this.numberListButton = this.CreateToolbarItem(this.NumberList, "List");
                AutomationProperties.SetIsInAccessibleTree(this.numberListButton.Button, true);
                this.numberListButton.Button.AutomationId = RTEResources.Sfrte_numberlistbutton;
                this.numberListButton.Clicked += this.NumberedListButton_Clicked;
                this.numberListButton.Name = this.ORDEREDLIST_ID;
                this.ApplyVSMToButton(this.numberListButton.Button);
            }

            // Off UWP, the alignment item is one button that shows the current alignment's glyph
            // and opens the alignment sub-toolbar. On UWP, a combo box lists the four alignments,
            // and that item gets no Name.
            if (this.CanCreateToolbarItem(ToolbarOptions.Alignment, toolbarOptionsValue))
            {
                if (Device.RuntimePlatform != "UWP")
                {
                    this.alignmentButton = this.CreateToolbarItem(this.LeftAlignment, "Alignment");
                    AutomationProperties.SetIsInAccessibleTree(this.alignmentButton.Button, true);
                    this.alignmentButton.Button.AutomationId = RTEResources.Sfrte_alignmentbutton;
                    this.alignmentButton.Clicked += this.Alignment_Clicked;
                    this.alignmentButton.Name = this.ALIGNMENT_ID;
                    this.alignmentButton.GroupName = "Alignment";
                    this.DisableButton(this.alignmentButton.Button);
                }
                else
                {
                    this.CreateFontAlignmentItem();
                }
            }

            // The indent buttons are plain commands with no checked state and no Name.
            if (this.CanCreateToolbarItem(ToolbarOptions.IncreaseIndent, toolbarOptionsValue))
            {
                this.increaseIndentButton = this.CreateToolbarItem(this.IncreaseIndent, "Indent");
                AutomationProperties.SetIsInAccessibleTree(this.increaseIndentButton.Button, true);
                this.increaseIndentButton.Button.AutomationId = RTEResources.Sfrte_increaseindentbutton;
                this.increaseIndentButton.Clicked += this.IncreaseIndentButton_Clicked;
                this.DisableButton(this.increaseIndentButton.Button);
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.DecreaseIndent, toolbarOptionsValue))
            {
                this.decreaseIndentButton = this.CreateToolbarItem(this.DecreaseIndent, "Indent");
                AutomationProperties.SetIsInAccessibleTree(this.decreaseIndentButton.Button, true);
                this.decreaseIndentButton.Button.AutomationId = RTEResources.Sfrte_decreaseindentbutton;
                this.decreaseIndentButton.Clicked += this.DecreaseIndentButton_Clicked;
                this.DisableButton(this.decreaseIndentButton.Button);
            }

            // Builds the link button and the insert/edit popup. The popup's accept button carries
            // the Cancel label and its decline button the Insert label. Only the decline side gets
            // a command, DeclineButtonCustomCommand, which calls InsertHyperlink.
            if (this.CanCreateToolbarItem(ToolbarOptions.Hyperlink, toolbarOptionsValue))
            {
                this.hyperlinkButton = this.CreateToolbarItem(this.Hyperlink, "Hyperlink");
                this.hyperlinkButton.Name = this.HYPERLINK_ID;
                AutomationProperties.SetIsInAccessibleTree(this.hyperlinkButton, true);
                this.hyperlinkButton.AutomationId = RTEResources.Sfrte_hyperlinkbutton;
                this.hyperlinkButton.Clicked += this.HyperlinkButton_Clicked;

                this.HyperlinkLayout = new SfPopupLayout();
                this.HyperlinkLayout.PopupView.AppearanceMode = AppearanceMode.TwoButton;
                this.HyperlinkLayout.PopupView.AcceptButtonText = RichTextEditorResourceManager.Cancel;
                this.HyperlinkLayout.PopupView.DeclineButtonText = RichTextEditorResourceManager.Insert;

                // The command holds a back-reference to this helper. It must be set before the
                // popup can be confirmed, because Execute calls through it.
                var declineCommand = new DeclineButtonCustomCommand();
                declineCommand.ToolbarHelper = this;
                this.HyperlinkLayout.PopupView.DeclineCommand = declineCommand;
                this.HyperlinkLayout.PopupView.HeaderTitle = RichTextEditorResourceManager.InsertLinkTitle;
                this.HyperlinkLayout.PopupView.PopupStyle.HeaderFontSize = 18;
                this.HyperlinkLayout.PopupView.PopupStyle.HeaderFontAttribute = FontAttributes.Bold;
                this.HyperlinkLayout.PopupView.PopupStyle.DeclineButtonTextColor = Color.FromHex("#2D85E8");
                this.HyperlinkLayout.PopupView.PopupStyle.AcceptButtonTextColor = Color.Black;
                // AutoSizeMode.Height lets the popup take the height of its labelled entries.
                this.HyperlinkLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;

                // Opened picks insert or edit labels from the editor's current link. Closed clears
                // the entries and the editor's TitleText and URLString, so the next opening starts
                // from empty values.
                this.HyperlinkLayout.Closed += this.HyperlinkLayout_Closed;
                this.HyperlinkLayout.Opened += this.HyperlinkLayout_Opened;

                // The stack, labels and entries are created once and captured by the template, so
                // HyperLinkUrlEntry and HyperLinkTextEntry refer to the controls the popup
                // actually shows.
                StackLayout popStack = new StackLayout();
                popStack.Padding = new Thickness(10, 10, 10, 10);
                this.HyperLinkUrlEntry = new Entry { Placeholder = RichTextEditorResourceManager.URLPlaceHolder };
                this.HyperLinkTextEntry = new Entry { Placeholder = RichTextEditorResourceManager.DisplayTextPlaceHolder };
                Label urllabel = new Label { Text = RichTextEditorResourceManager.URLTitle, TextColor = Color.FromHex("#000000"), FontSize = 14 };
                Label displayTextLabel = new Label { Text = RichTextEditorResourceManager.DisplayTextTitle, TextColor = Color.FromHex("#000000"), FontSize = 14 };
                this.HyperlinkLayout.PopupView.ContentTemplate = new DataTemplate(() =>
                {
                    popStack.Children.Add(urllabel);
                    popStack.Children.Add(this.HyperLinkUrlEntry);
                    popStack.Children.Add(displayTextLabel);                    
                    popStack.Children.Add(this.HyperLinkTextEntry);
                    return popStack;
                });
                this.DisableButton(this.hyperlinkButton.Button);
            }

            if (this.CanCreateToolbarItem(ToolbarOptions.ClearFormat, toolbarOptionsValue))
            {
                this.clearFormatButton = this.CreateToolbarItem(this.ClearFormat, "Clear");
                AutomationProperties.SetIsInAccessibleTree(this.clearFormatButton.Button, true);
                this.clearFormatButton.Button.AutomationId = RTEResources.Sfrte_clearformattbutton;
                this.clearFormatButton.Clicked += this.ClearFormatButton_Clicked;
                this.DisableButton(this.clearFormatButton.Button);
            }

            // Undo and redo exist only on UWP. They start disabled and greyed, and
            // UpdateUndoRedoStatus enables them from EnableUndo and EnableRedo after each status
            // update. They skip ApplyVSMToButton, so they never show a checked state.
            if (Device.RuntimePlatform == "UWP")
            {
                if (this.CanCreateToolbarItem(ToolbarOptions.Undo, toolbarOptionsValue))
                {
                    this.UndoButton = this.CreateToolbarItem(this.Undo, "UndoRedo");
                    this.UndoButton.Clicked += this.UndoButton_Clicked;
                    this.UndoButton.Button.IsEnabled = false;
                    // These are the same greyed colors that DisableButton applies in read-only
                    // mode.
                    this.UndoButton.Button.BackgroundColor = Color.FromHex("#FAFAF9");
                    this.UndoButton.Button.BorderColor = Color.FromHex("#FAFAF9");
                    this.UndoButton.Button.TextColor = Color.FromHex("#4D333333");
                }

                if (this.CanCreateToolbarItem(ToolbarOptions.Redo, toolbarOptionsValue))
                {
                    this.RedoButton = this.CreateToolbarItem(this.Redo, "UndoRedo");
                    this.RedoButton.Clicked += this.RedoButton_Clicked;
                    this.RedoButton.Button.IsEnabled = false;
                    this.RedoButton.Button.BackgroundColor = Color.FromHex("#FAFAF9");
                    this.RedoButton.Button.BorderColor = Color.FromHex("#FAFAF9");
                    this.RedoButton.Button.TextColor = Color.FromHex("#4D333333");
                }
            }
        }

        /// <summary>
        /// Adds the three link actions to the shared sub-toolbar collection. ShowToolbarItems later
        /// shows them only when the "hyperlink" group is requested.
        /// </summary>
        private void InitializeHyperlinkToolbar(SfToolbarItemCollection items)
        {
            items.Add(this.CreateOpenBrowserButton());
            items.Add(this.CreateEditHyperlinkButton());
            items.Add(this.CreateRemoveHyperlinkButton());
        }

        #region Hyperlink

        /// <summary>
        /// Link action that opens the editor's current URL in the browser. Its ParentGroup is
        /// HYPERLINK_ID, which keeps it hidden unless the hyperlink group is shown.
        /// </summary>
        private SfToolbarItem CreateOpenBrowserButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += OpenBrowserItem_Clicked;
            item.Button.Text = "\uE719";
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "OpenBrowser";
            item.ParentGroup = HYPERLINK_ID;
            this.CreateHyperlinkButton(item);
            return item;
        }

        /// <summary>
        /// Does nothing when the editor's URLString is null or empty.
        /// </summary>
        private void OpenBrowserItem_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.richTextEditor.URLString))
            {
                this.OpenLink(this.richTextEditor.URLString);
            }
        }

        internal void OpenLink(string url)
        {
            StringBuilder stringbuilder = new StringBuilder(url);
            string protocol = string.Empty;
            if (stringbuilder.Length > 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    protocol += stringbuilder[i].ToString();
                    if (protocol == "http://")
                    {
                        break;
                    }
                }
            }

            // new Uri throws UriFormatException when the final string is not a valid absolute URI.
            // Nothing in this method catches it, so the exception reaches the click handler.
            if (protocol == "http://" || protocol == "https://")
            {
                Device.OpenUri(new Uri(url));
            }
            else
            {
                Device.OpenUri(new Uri("http://" + url));
            }
        }

        /// <summary>
        /// Link action that reopens the popup in edit mode, with the URL entry prefilled from the
        /// editor.
        /// </summary>
        private SfToolbarItem CreateEditHyperlinkButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += EditHyperlinkButton_Clicked;
            item.Button.Text = "\uE71B";
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "EditHyperlink";
            item.ParentGroup = HYPERLINK_ID;
            this.CreateHyperlinkButton(item);
            return item;
        }

        private void EditHyperlinkButton_Clicked(object sender, EventArgs e)
        {
            // The literal "UPDATE" differs from the Insert label, so InsertHyperlink will edit
            // rather than insert.
            this.HyperlinkLayout.PopupView.HeaderTitle = "Edit Link";
            this.HyperlinkLayout.PopupView.DeclineButtonText = "UPDATE";
            this.HyperLinkUrlEntry.Text = this.richTextEditor.URLString;
            // HyperlinkLayout_Opened runs when the popup opens, and it can replace the header and
            // button label set above. Which labels win depends on whether the editor's URL and
            // title and the text entry are empty.
            this.HyperlinkLayout.Show(false);
        }

        /// <summary>
        /// Link action that calls the editor's RemoveHyperlink.
        /// </summary>
        private SfToolbarItem CreateRemoveHyperlinkButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += RemoveHyperlinkItem_Clicked;
            item.Button.Text = "\uE71A";
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "RemoveHyperlink";
            item.ParentGroup = HYPERLINK_ID;
            this.CreateHyperlinkButton(item);
            return item;
        }
        private void RemoveHyperlinkItem_Clicked(object sender, EventArgs e)
        {
            this.richTextEditor.RemoveHyperlink();            
        }

        /// <summary>
        /// Gives the three link actions a shared look: toolbar colors, the icon font at size 18,
        /// and on UWP extra padding with vertical fill.
        /// </summary>
        private void CreateHyperlinkButton(SfToolbarItem childAlignment)
        {
            childAlignment.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            childAlignment.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            childAlignment.Button.FontFamily = this.Font;
            childAlignment.Button.FontSize = 18;
            if (Device.RuntimePlatform == "UWP")
            {
                childAlignment.Button.Padding = new Thickness(10, 10, 10, 10);
                childAlignment.Button.VerticalOptions = LayoutOptions.FillAndExpand;
            }
        }

        /// <summary>
        /// Chooses the popup mode each time it opens. If the editor reports both a URL and a title,
        /// the entries are filled from them and the Update label is used, which InsertHyperlink
        /// treats as edit. If only the text entry already holds text, such as the selection copied
        /// in by HyperlinkButtonClicked, insert mode keeps that text. Otherwise both entries are
        /// cleared for a fresh insert.
        /// </summary>
        private void HyperlinkLayout_Opened(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.richTextEditor.URLString) && !string.IsNullOrEmpty(this.richTextEditor.TitleText))
            {
                this.HyperLinkTextEntry.Text = this.richTextEditor.TitleText;
                this.HyperLinkUrlEntry.Text = this.richTextEditor.URLString;
                this.HyperlinkLayout.PopupView.HeaderTitle = RichTextEditorResourceManager.EditInsertLinkTitle;
                this.HyperlinkLayout.PopupView.DeclineButtonText = RichTextEditorResourceManager.Update;
            }
            else if (!string.IsNullOrEmpty(this.HyperLinkTextEntry.Text))
            {
                this.HyperlinkLayout.PopupView.HeaderTitle = RichTextEditorResourceManager.InsertLinkTitle;
                this.HyperlinkLayout.PopupView.DeclineButtonText = RichTextEditorResourceManager.Insert;
            }
            else
            {
                this.HyperLinkTextEntry.Text = this.HyperLinkUrlEntry.Text = string.Empty;
                this.HyperlinkLayout.PopupView.HeaderTitle = RichTextEditorResourceManager.InsertLinkTitle;
                this.HyperlinkLayout.PopupView.DeclineButtonText = RichTextEditorResourceManager.Insert;
            }
        }

        /// <summary>
        /// Clears the entries and the editor's link fields so a previous link is not carried into
        /// the next opening. It also hides any open sub-toolbar, such as the link actions.
        /// </summary>
        private void HyperlinkLayout_Closed(object sender, EventArgs e)
        {
            this.HyperLinkUrlEntry.Text = this.HyperLinkTextEntry.Text = string.Empty;
            this.richTextEditor.TitleText = this.richTextEditor.URLString = string.Empty;
            this.toolbarContainer.HideSubToolbar();
        }

        /// <summary>
        /// Redo and undo handlers are attached only on UWP, where those buttons are created; each
        /// forwards to the editor.
        /// </summary>
        private void RedoButton_Clicked(object sender, EventArgs e)
        {
            this.richTextEditor.Redo();
        }

        private void UndoButton_Clicked(object sender, EventArgs e)
        {
            this.richTextEditor.Undo();
        }

        #endregion

        #region Color Items
        /// <summary>
        /// Builds the UWP font color panel from a fixed table of six rows of ten colors. The panel
        /// is given this helper, placed in row 1 of the editor's container grid and left hidden
        /// until FontColorButton_Clicked shows it.
        /// </summary>
        private void InitializeFontColorGrid()
        {
            Color[,] colors = new Color[,] { { Color.FromHex("#FEFEFE"), Color.FromHex("#030000"),Color.FromHex("#E9E7EA"),Color.FromHex("#465467"),
                                                  Color.FromHex("#4770C0"),  Color.FromHex("#F57E2B"), Color.FromHex("#A1A7A8"), Color.FromHex("#FCBF03"),Color.FromHex("#70A944"),Color.FromHex("#FD0100")},

                                                    { Color.FromHex("#F3F3F3"), Color.FromHex("#7F7F7F"),Color.FromHex("#CDCBCE"),Color.FromHex("#D6DDE3"),
                                                        Color.FromHex("#DCDFF1"), Color.FromHex("#EDE8DF"), Color.FromHex("#F4EBE7"),Color.FromHex("#F8F2DF"),Color.FromHex("#E0ECE0"),Color.FromHex("#F6CBC3")},

                                                    { Color.FromHex("#D9D9D9"),Color.FromHex("#595959"),Color.FromHex("#B1ADAA"),Color.FromHex("#ADB9CB"),
                                                          Color.FromHex("#B2C4E5"), Color.FromHex("#F8C9AC"),Color.FromHex("#E1DAD6"),Color.FromHex("#FCE69E"), Color.FromHex("#C6E0B1"), Color.FromHex("#FD7A85")},

                                                    { Color.FromHex("#BFBFBF"),Color.FromHex("#3F3F3F"),Color.FromHex("#747071"),Color.FromHex("#8298B7"),
                                                        Color.FromHex("#8FACDC"),Color.FromHex("#FCB17F"),Color.FromHex("#D0C8BE"),Color.FromHex("#FADD66"),Color.FromHex("#ABD08C"),Color.FromHex("#FE3437")},

                                                    { Color.FromHex("#A5A5A5"),Color.FromHex("#262626"),Color.FromHex("#3C3734"),Color.FromHex("#343D50"),
                                                        Color.FromHex("#2B599D"),Color.FromHex("#CE5707"),Color.FromHex("#7E7B78"),Color.FromHex("#BB9002"),Color.FromHex("#538138"),Color.FromHex("#B50305")},

                                                    { Color.FromHex("#7E7E7E"),Color.FromHex("#0D0D0D"),Color.FromHex("#141213"),Color.FromHex("#282A36"),
                                                        Color.FromHex("#22396A"),Color.FromHex("#7F3E11"),Color.FromHex("#545156"),Color.FromHex("#7A5F05"),Color.FromHex("#325924"),Color.FromHex("#630500")},
            };
            this.FontColorGrid = new ColorGridForDesktop(colors, this);
            this.FontColorGrid.BackgroundColor = Color.Transparent;
            // The 160-unit left margin sets the panel's horizontal position inside row 1; the
            // highlight panel uses 200.
            this.FontColorGrid.Margin = new Thickness(160, 0, 0, 0);
            this.FontColorGrid.HorizontalOptions = LayoutOptions.Start;
            this.richTextEditor.rteContainerGrid.Children.Add(this.FontColorGrid);
            Grid.SetRow(this.FontColorGrid, 1);
            this.FontColorGrid.IsVisible = false;
        }
        /// <summary>
        /// Uses the same color table and placement as the font color panel, but with a 200-unit
        /// left margin. BackcolorButton_Clicked shows it after setting toolbarParent to "BgColor",
        /// so a color picked while it is open becomes a highlight.
        /// </summary>
        private void InitializeHighlightColorGrid()
        {
            Color[,] colors = new Color[,] { { Color.FromHex("#FEFEFE"), Color.FromHex("#030000"),Color.FromHex("#E9E7EA"),Color.FromHex("#465467"),
                                                  Color.FromHex("#4770C0"),  Color.FromHex("#F57E2B"), Color.FromHex("#A1A7A8"), Color.FromHex("#FCBF03"),Color.FromHex("#70A944"),Color.FromHex("#FD0100")},

                                                    { Color.FromHex("#F3F3F3"), Color.FromHex("#7F7F7F"),Color.FromHex("#CDCBCE"),Color.FromHex("#D6DDE3"),
                                                        Color.FromHex("#DCDFF1"), Color.FromHex("#EDE8DF"), Color.FromHex("#F4EBE7"),Color.FromHex("#F8F2DF"),Color.FromHex("#E0ECE0"),Color.FromHex("#F6CBC3")},

                                                    { Color.FromHex("#D9D9D9"),Color.FromHex("#595959"),Color.FromHex("#B1ADAA"),Color.FromHex("#ADB9CB"),
                                                          Color.FromHex("#B2C4E5"), Color.FromHex("#F8C9AC"),Color.FromHex("#E1DAD6"),Color.FromHex("#FCE69E"), Color.FromHex("#C6E0B1"), Color.FromHex("#FD7A85")},

                                                    { Color.FromHex("#BFBFBF"),Color.FromHex("#3F3F3F"),Color.FromHex("#747071"),Color.FromHex("#8298B7"),
                                                        Color.FromHex("#8FACDC"),Color.FromHex("#FCB17F"),Color.FromHex("#D0C8BE"),Color.FromHex("#FADD66"),Color.FromHex("#ABD08C"),Color.FromHex("#FE3437")},

                                                    { Color.FromHex("#A5A5A5"),Color.FromHex("#262626"),Color.FromHex("#3C3734"),Color.FromHex("#343D50"),
                                                        Color.FromHex("#2B599D"),Color.FromHex("#CE5707"),Color.FromHex("#7E7B78"),Color.FromHex("#BB9002"),Color.FromHex("#538138"),Color.FromHex("#B50305")},

                                                    { Color.FromHex("#7E7E7E"),Color.FromHex("#0D0D0D"),Color.FromHex("#141213"),Color.FromHex("#282A36"),
                                                        Color.FromHex("#22396A"),Color.FromHex("#7F3E11"),Color.FromHex("#545156"),Color.FromHex("#7A5F05"),Color.FromHex("#325924"),Color.FromHex("#630500")},
            };
            this.BackColorGrid = new ColorGridForDesktop(colors, this);
            this.BackColorGrid.BackgroundColor = Color.Transparent;
            this.BackColorGrid.Margin = new Thickness(200, 0, 0, 0);
            this.BackColorGrid.HorizontalOptions = LayoutOptions.Start;
            this.richTextEditor.rteContainerGrid.Children.Add(this.BackColorGrid);
            Grid.SetRow(this.BackColorGrid, 1);
            this.BackColorGrid.IsVisible = false;
        }

        #endregion

        /// <summary>
        /// Closes every UWP pop-out surface: both color panels and all three combo box drop-downs.
        /// Each check covers a control that was never created. On other platforms the method does
        /// nothing.
        /// </summary>
        internal void CloseSubToolBarItems()
        {
            if (Device.RuntimePlatform == "UWP")
            {                
                if (this.FontColorGrid != null)
                {
                    this.FontColorGrid.IsVisible = false;
                }
                if (this.BackColorGrid!=null)
                {
                    this.BackColorGrid.IsVisible = false;
                }
                if (this.fontSizeCombobox != null)
                {
                    this.fontSizeCombobox.ComboBox.IsDropDownOpen = false;
                }
                if (this.fontStylecombobox != null)
                {
                    this.fontStylecombobox.ComboBox.IsDropDownOpen = false;
                }
                if (this.alignmentCombobox != null)
                {
                    this.alignmentCombobox.ComboBox.IsDropDownOpen = false;
                }
            }
        }

        /// <summary>
        /// Adds a close glyph in column 1 of the sub-toolbar grid. It goes into the grid's children
        /// instead of the items collection, so ShowToolbarItems never hides it and it stays visible
        /// for every group.
        /// </summary>
        private void CreateCloseButton()
        {
            SfButtonItemExt closeButton = new SfButtonItemExt(this.richTextEditor);
            closeButton.Button.BackgroundColor = Color.Transparent;
            closeButton.Border.BackgroundColor = Color.Transparent;
            closeButton.Button.Text = this.Close;
            closeButton.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            closeButton.Button.FontFamily = this.Font;
            // The size 18 set first is replaced by 24 on UWP; other platforms keep 18.
            closeButton.Button.FontSize = 18;
            if (Device.RuntimePlatform=="UWP")
            {
                closeButton.Button.FontSize = 24;
            }
            else
            {
                closeButton.Button.FontSize = 18;
            }
            closeButton.Border.Margin = new Thickness(2, 0, 2, 0);
            closeButton.Clicked += this.CloseSubToolBar_Clicked;
            Grid.SetColumn(closeButton.Border, 1);
            this.toolbarContainer.SubToolbarGrid.Children.Add(closeButton.Border);                                
        }

        /// <summary>
        /// Resets to the default for whichever color the sub-toolbar was opened for: black text
        /// when toolbarParent is "FontColor", otherwise the "#FFFFFE" highlight, whose bare form
        /// UpdateBackColor treats as no highlight.
        /// </summary>
        private void DefaultButton_Clicked(object sender, EventArgs e)
        {
            if (this.toolbarParent == "FontColor")
            {
                this.richTextEditor.SetFontColor("#000000");
            }
            else
            {
                this.richTextEditor.SetHighlightColor("#FFFFFE");
            }
            toolbarContainer.HideSubToolbar();
        }

        private void CloseSubToolBar_Clicked(object sender, EventArgs e)
        {
            this.toolbarContainer.HideSubToolbar();
        }

        
        #endregion

        #endregion

        #region Toolbar items

        /// <summary>
        /// CanCreateToolbarItem method
        /// </summary>
        /// <param name="existOptions">Returns the toolbar options</param>
        /// <param name="userOptions">Returns the user options</param>
        /// <returns>returns the true or false value</returns>
        private bool CanCreateToolbarItem(ToolbarOptions existOptions, ToolbarOptions userOptions)
        {
            // ToolbarOptions is a flag set. An item is created when its flag overlaps the user's
            // value, or when that value is exactly All. Example: userOptions = Bold | Italic gives
            // true for Bold and Italic and false for Underline.
            return (userOptions & existOptions) != 0 || userOptions == ToolbarOptions.All;
        }

        private List<string> InitializeHeadingStyle()
        {
            // Takes the ParagraphFormat enum names and overwrites the first seven with localized
            // labels. The enum must have at least seven members or the assignments throw, and any
            // further members keep their raw names. The order Heading1–Heading4, Code, Quotation,
            // Paragraph is what SelectedIndex = 6 in CreateFontStyleItemforUWP relies on, and
            // SetParagraphStyle maps these labels back to tags.
            List<string> enumList = Enum.GetNames(typeof(ParagraphFormat)).ToList();
            enumList[0] = RichTextEditorResourceManager.Heading1;
            enumList[1] = RichTextEditorResourceManager.Heading2;
            enumList[2] = RichTextEditorResourceManager.Heading3;
            enumList[3] = RichTextEditorResourceManager.Heading4;
            enumList[4] = RichTextEditorResourceManager.Code;
            enumList[5] = RichTextEditorResourceManager.Quotation;
            enumList[6] = RichTextEditorResourceManager.Paragraph;
            return enumList;
        }

        private List<string> InitializeFontSize()
        {
            // Fixed font size choices in points, without the unit. "12" is at index 2, which
            // matches SelectedIndex = 2 in CreateFontSizeItemforUWP and the "12" fallback in
            // UpdateFontSize.
            List<string> fontsize = new List<string> { "8", "10", "12", "14", "18", "24", "36" };
            return fontsize;
        }

        private void CreateFontSizeItem()
        {
            // Non-UWP font size control: a text button that shows the current size and opens a
            // dialog picker, whose footer Select button applies the choice. The button is placed
            // the same way CreateToolbarItem places icons, appended or inserted at index 0 for
            // right to left.
            this.fontSizeButton = new SfToolbarItem(this.richTextEditor);
            this.fontSizeButton.Text = "12";
            this.fontSizeButton.GroupName = "Size";
            this.CreatePickerButtonStyle(this.fontSizeButton);
            AutomationProperties.SetIsInAccessibleTree(this.fontSizeButton.Button, true);
            this.fontSizeButton.Button.AutomationId = RTEResources.Sfrte_fontsizebutton;
            this.fontSizeButton.Clicked += this.FontSizeButton_Clicked;
            this.sizePicker = new Syncfusion.SfPicker.XForms.SfPicker();
            this.sizePicker.HeaderText = RichTextEditorResourceManager.FontSizeTitle;
            this.sizePicker.ShowFooter = true;
            // The "fontsize" key makes the footer's Select button call FontSize_Changed.
            this.sizePicker.FooterView = this.CreateFooterGrid("fontsize");
            this.CreatePickerStyle(this.sizePicker);           
            this.sizePicker.ItemsSource = this.InitializeFontSize();
            if (richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
            {
                this.toolbar.ToolbarItems.Add(this.fontSizeButton);
            }
            else
            {
                this.toolbar.ToolbarItems.Insert(0, this.fontSizeButton);
            }
            this.DisableButton(this.fontSizeButton.Button);
        }

        private Grid CreateFooterGrid(string pickerName)
        {
            // Footer for the dialog pickers: a thin separator row above two equal columns holding
            // Cancel and Select. pickerName chooses the Select handler: "fontsize" applies a size,
            // and any other value applies a paragraph format. Cancel is shared and closes
            // whichever picker is open.
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // A 0.5 absolute height makes the separator label a hairline that spans both columns.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowSpacing = 0;
            Label seperatorLabel = new Label { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumn(seperatorLabel, 0);
            Grid.SetColumnSpan(seperatorLabel, 2);
            Grid.SetRow(seperatorLabel, 0);
            grid.Children.Add(seperatorLabel);
            Button cancelButton = new Button { Text = RichTextEditorResourceManager.Cancel, BackgroundColor = Color.FromHex("#FFFFFF"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, FontSize = 18, TextColor = Color.FromHex("#046EE4") };
            Grid.SetColumn(cancelButton, 0);
            Grid.SetRow(cancelButton, 1);
            grid.Children.Add(cancelButton);
            Button okButton = new Button { Text = RichTextEditorResourceManager.Select, BackgroundColor = Color.FromHex("#FFFFFF"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, FontSize = 18, TextColor = Color.FromHex("#046EE4") };
            Grid.SetColumn(okButton, 1);
            Grid.SetRow(okButton, 1);
            grid.Children.Add(okButton);
            if (pickerName == "fontsize")
            {
                okButton.Clicked += this.FontSize_Changed;
            }
            else
            {
                okButton.Clicked += this.FontStyle_SelectionChanged;
            }
            cancelButton.Clicked += this.Cancel_Clicked;
            return grid;
        }

        private void FontSizeButton_Clicked(object sender, EventArgs e)
        {
            // Preselects the size the button currently shows, then toggles the picker, so a second
            // click closes it.
            this.sizePicker.SelectedItem = this.fontSizeButton.Text;
            this.sizePicker.IsOpen = !this.sizePicker.IsOpen;
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // Both pickers are checked for null because either one may not have been created.
            if (this.sizePicker != null && this.sizePicker.IsOpen)
            {
                this.sizePicker.IsOpen = false;
            }
            if (this.stylePicker != null && this.stylePicker.IsOpen)
            {
                this.stylePicker.IsOpen = false;
            }
        }

        private void CreateFontStylesItem()
        {
            // Non-UWP paragraph format control, built like the font size one. It starts labelled
            // Paragraph, and its footer key "FONT STYLE" routes Select to
            // FontStyle_SelectionChanged.
            this.fontStyleButton = new SfToolbarItem(this.richTextEditor);
            this.fontStyleButton.Text = RichTextEditorResourceManager.Paragraph;
            this.fontStyleButton.GroupName = "Format";
            this.CreatePickerButtonStyle(this.fontStyleButton);
            AutomationProperties.SetIsInAccessibleTree(this.fontStyleButton.Button, true);
            this.fontStyleButton.Button.AutomationId = RTEResources.Sfrte_fontstylebutton;
            this.fontStyleButton.Clicked += this.FontStyleButton_Clicked;
            this.stylePicker = new Syncfusion.SfPicker.XForms.SfPicker();
            this.CreatePickerStyle(this.stylePicker);
            this.stylePicker.HeaderText = RichTextEditorResourceManager.FontFormatTitle;
            this.stylePicker.ShowFooter = true;
            this.stylePicker.FooterView = this.CreateFooterGrid("FONT STYLE");
            this.stylePicker.ItemsSource = this.InitializeHeadingStyle();
            if (richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
            {
                this.toolbar.ToolbarItems.Add(this.fontStyleButton);
            }
            else
            {
                this.toolbar.ToolbarItems.Insert(0, this.fontStyleButton);
            }
            this.DisableButton(this.fontStyleButton.Button);
        }

        private void CreatePickerStyle(Syncfusion.SfPicker.XForms.SfPicker picker)
        {
            // Puts the picker in dialog mode and styles its header, buttons and rows; where a
            // property is assigned more than once, the later value is the one that stays.
            picker.HeaderBackgroundColor = this.GRAY_COLOR;
            picker.SelectedItemFontSize = 32;
            picker.UnSelectedItemFontSize = 30;
            picker.HeaderBackgroundColor = Color.FromHex("#046EE4");
            picker.HeaderTextColor = Color.FromHex("#FFFFFF");
            picker.PickerWidth = 250;
            picker.ShowColumnHeader = false;
            picker.ShowFooter = true;
            picker.OKButtonBackgroundColor = picker.BorderColor = picker.CancelButtonBackgroundColor = GRAY_COLOR;
            picker.OKButtonBackgroundColor = Color.FromHex("#046EE4");
            picker.OKButtonTextColor = Color.FromHex("#FFFFFF");
            picker.CancelButtonBackgroundColor = Color.FromHex("#046EE4");
            picker.CancelButtonTextColor = Color.FromHex("#FFFFFF");
            picker.SelectedItemTextColor = Color.FromHex("#046EE4");
            picker.UnSelectedItemTextColor = Color.FromHex("#686666");
            picker.SelectionBackgroundColor = Color.FromHex("#FFFFFF");
            picker.PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog;
            // Except on iOS, the picker is added to the editor's container grid. On every
            // platform, its Parent is set to that grid.
            if (Device.RuntimePlatform != "iOS")
            {
                this.richTextEditor.rteContainerGrid.Children.Add(picker);
            }
            picker.Parent = this.richTextEditor.rteContainerGrid;
        }

        private void CreatePickerButtonStyle(SfToolbarItem item)
        {          
            // Text-only style for the picker buttons. They show a size or format name, so unlike
            // the icon items they keep the default font family.
            item.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            item.Button.FontSize = 18;
        }

        private void FontStyleButton_Clicked(object sender, EventArgs e)
        {
            // Same preselect-and-toggle pattern as FontSizeButton_Clicked, using the format name
            // the button currently shows.
            this.stylePicker.SelectedItem = this.fontStyleButton.Text;
            this.stylePicker.IsOpen = !this.stylePicker.IsOpen;
        }

        private SfToolbarItem CreateToolbarItem(string ttfText, string group)
        {
            // Creates an icon item in a named group. It is appended when the editor flows left to
            // right and inserted at index 0 when right to left, so later items land further left.
            // Example: creating Bold, Italic and Underline in that order gives Underline, Italic,
            // Bold from the left in right-to-left mode. The item then takes its enabled state from
            // ReadOnly.
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Text = ttfText;
            item.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            item.Button.FontFamily = this.Font;
            item.Button.FontSize = 18;
            item.GroupName = group;
            if (richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
            {
                this.toolbar.ToolbarItems.Add(item);
            }
            else
            {
                this.toolbar.ToolbarItems.Insert(0, item);
            }
            this.DisableButton(item.Button);
            return item;
        }

        internal void UpdateButtonVisibility()
        {
            // Reapplies the ReadOnly-driven enabled state to every item on the editor's toolbar.
            // Combo box items are handled through their inner ComboBox. Color button items also
            // get their borders cleared, which drops any current-color marking until the next
            // UpdateToolbar.
            foreach (SfToolbarItem toolbarItem in this.richTextEditor.Toolbar.ToolbarItems)
            {
                SfComboBoxExt comboBox = toolbarItem as SfComboBoxExt;
                if (comboBox != null)
                {
                    this.DisableButton(comboBox.ComboBox);
                }
                else if (toolbarItem != null)
                {
                    SfButtonItemExt button = toolbarItem as SfButtonItemExt;
                    if (button != null)
                    {
                        button.Border.BorderColor = Color.Transparent;
                        button.Button.BorderColor = Color.Transparent;
                    }
                    this.DisableButton(toolbarItem.Button);
                }
            }
        }

        internal void HyperlinkButtonClicked()
        {
            // Entry point for the link button. A non-null selection is first copied into the text
            // entry. If the selection is non-empty and the editor also reports a URL and a title,
            // the link action sub-toolbar (open, edit, remove) is shown. Otherwise the insert
            // popup opens with the editor's URL, which may be empty.
            this.HideColorSubToolBar();
            string selectedText = this.richTextEditor.SelectedText;
            if (selectedText != null)
            {
                this.HyperLinkTextEntry.Text = selectedText;
            }
            // PreserveRange is called on both paths, before either the sub-toolbar or the popup is
            // shown.
            this.richTextEditor.PreserveRange();
            if (!string.IsNullOrEmpty(selectedText) && !string.IsNullOrEmpty(this.richTextEditor.URLString) && !string.IsNullOrEmpty(this.richTextEditor.TitleText))
            {
                this.HyperLinkTextEntry.Text = this.richTextEditor.TitleText;
                this.HyperLinkUrlEntry.Text = this.richTextEditor.URLString;
                // The sub-toolbar items are built on first use; after that, only the hyperlink
                // group is made visible.
                this.InitializeSubToolBarOnDemand();
                this.toolbarParent = "hyperlink";
                this.toolbarContainer.SubToolbar.parentItem = "hyperlink";
                this.toolbarContainer.SubToolbarGrid.IsVisible = true;
                this.ShowToolbarItems(this.toolbarContainer.SubToolbar.ToolbarItems, "hyperlink");
            }
            else
            {
              this.HyperLinkUrlEntry.Text = this.richTextEditor.URLString;
              this.HyperlinkLayout.Show(false);
            }

        }

        /// <summary>
        /// DisableButton method
        /// </summary>
        /// <param name="item">Returns the item</param>
        private void DisableButton<T>(T item)
        {
            // Despite its name, this matches a control to ReadOnly in both directions. Read-only
            // disables and greys the control; editable enables it and restores the ToolbarSettings
            // colors. T is expected to be SfCustomButton, and anything else is tried as
            // SfComboBox. If it is neither, only the toolbar background changes, and only when
            // read-only.
            SfCustomButton button = null;
            SfComboBox comboBox = null;
            if (item is SfCustomButton)
            {
                button = item as SfCustomButton;
            }
            else
            {
                comboBox = item as SfComboBox;
            }

            // The read-only branch acts only on a control that is currently enabled, so repeated
            // calls change nothing. The toolbar background is set to gray in either case.
            if (this.richTextEditor.ReadOnly)
            {
                if (button != null && button.IsEnabled)
                {
                    button.IsEnabled = false;
                    button.TextColor = Color.FromHex("#4D333333");
                    button.BackgroundColor = Color.FromHex("#FAFAF9");
                    button.BorderColor = Color.FromHex("#FAFAF9");                    
                }
                else if (comboBox != null && comboBox.IsEnabled)
                {
                    comboBox.IsEnabled = false;
                    comboBox.TextColor = Color.FromHex("#4D333333");
                    comboBox.BackgroundColor = Color.FromHex("#FAFAF9");
                }
                this.richTextEditor.Toolbar.BackgroundColor = Color.FromHex("#FAFAFA");
            }
            else
            {
                // The editable branch always reapplies the colors, which also picks up any
                // ToolbarSettings changes made since the control was created.
                if (button != null)
                {
                    button.IsEnabled = true;
                    button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
                    button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    button.BorderColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.richTextEditor.Toolbar.BackgroundColor = this.richTextEditor.ToolbarSettings.ToolbarBackgroundColor;
                }
                else if (comboBox != null)
                {
                    comboBox.IsEnabled = true;
                    comboBox.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
                    comboBox.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.richTextEditor.Toolbar.BackgroundColor = this.richTextEditor.ToolbarSettings.ToolbarBackgroundColor;
                }
            }
        }

        private void ApplyVSMToButton(SfCustomButton button)
        {
            // Makes a button checkable and attaches one visual state group. Checked sets the
            // normal and pressed background to TOGGLE_COLOR, and Unchecked restores the toolbar
            // background. The Unchecked value is read from ToolbarSettings now and stored in the
            // setter, so later changes to ToolbarSettings.BackgroundColor do not reach this state.
            // UpdateToolbarItem switches between the states by setting IsChecked.
            button.IsCheckable = true;            
            Xamarin.Forms.VisualStateGroupList visualStateGroups = new Xamarin.Forms.VisualStateGroupList();
            Xamarin.Forms.VisualStateGroup commonStateGroup = new Xamarin.Forms.VisualStateGroup();
            Xamarin.Forms.VisualState normalState = new Xamarin.Forms.VisualState();
            normalState.Name = "Unchecked";
            Xamarin.Forms.Setter normalButtonBackground = new Xamarin.Forms.Setter();
            normalButtonBackground.Property = SfButton.BackgroundColorProperty;
            normalButtonBackground.Value = this.richTextEditor.ToolbarSettings.BackgroundColor;
            normalState.Setters.Add(normalButtonBackground);
            Xamarin.Forms.VisualState checkedState = new Xamarin.Forms.VisualState();
            checkedState.Name = "Checked";
            Xamarin.Forms.Setter checkedButtonBackground = new Xamarin.Forms.Setter();
            checkedButtonBackground.Property = SfButton.BackgroundColorProperty;
            checkedButtonBackground.Value = TOGGLE_COLOR;
            checkedState.Setters.Add(checkedButtonBackground);            
            Xamarin.Forms.Setter checkedButtonPressedBackground = new Xamarin.Forms.Setter();
            checkedButtonPressedBackground.Property = SfButton.PressedBackgroundColorProperty;
            checkedButtonPressedBackground.Value = TOGGLE_COLOR;
            checkedState.Setters.Add(checkedButtonPressedBackground);           
            commonStateGroup.States.Add(checkedState);
            commonStateGroup.States.Add(normalState);
            visualStateGroups.Add(commonStateGroup);
            Xamarin.Forms.VisualStateManager.SetVisualStateGroups(button, visualStateGroups);
            // A read-only editor gets the disabled look right away.
            if (this.richTextEditor.ReadOnly)
            {
                this.DisableButton(button);
            }
        }

        private SfButtonItemExt CreateColorbutton(string ttfText, string group)
        {
            // Like CreateToolbarItem, but produces a button wrapped in a Border whose BorderColor
            // later shows the current color. The font size is 18 on Android and 24 elsewhere,
            // matching what UpdateFontColor and UpdateBackColor restore.
            SfButtonItemExt item = new SfButtonItemExt(this.richTextEditor);
            item.Text = ttfText;
            item.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            item.Button.FontFamily = Font;
            item.Button.VerticalOptions = LayoutOptions.Center;
            item.Button.HorizontalOptions = LayoutOptions.Center;
            item.Button.FontSize = Device.RuntimePlatform == "Android" ? 18 : 24;
            item.GroupName = group;
            item.Border.Margin = new Thickness(2, 0, 2, 0);
            if (richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
            {
                this.toolbar.ToolbarItems.Add(item);
            }
            else
            {
                this.toolbar.ToolbarItems.Insert(0, item);
            }
            this.DisableButton(item.Button);
            return item;
        }

        private void HyperlinkButton_Clicked(object sender, EventArgs e)
        {
            this.HyperlinkButtonClicked();
        }

        private void InitializeColorSubToolbar(SfToolbarItemCollection items)
        {            
            // Adds the eleven color swatches, each named by its hex string, which the non-UWP
            // Colorbtn_Clicked passes to the editor. In right-to-left mode each swatch is inserted
            // at index 0, so the last listed one ends up first.
            if (richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
            {
                items.Add(this.CreateColorButtonExt("#FFFFFE", Color.FromHex("#FFFFFE")));
                items.Add(this.CreateColorButtonExt("#000000", Color.FromHex("#000000")));
                items.Add(this.CreateColorButtonExt("#E00009", Color.FromHex("#E00009")));
                items.Add(this.CreateColorButtonExt("#FF8200", Color.FromHex("#FF8200")));
                items.Add(this.CreateColorButtonExt("#FFD900", Color.FromHex("#FFD900")));
                items.Add(this.CreateColorButtonExt("#75D302", Color.FromHex("#75D302")));
                items.Add(this.CreateColorButtonExt("#0EA400", Color.FromHex("#0EA400")));
                items.Add(this.CreateColorButtonExt("#00B09F", Color.FromHex("#00B09F")));
                items.Add(this.CreateColorButtonExt("#0C00B3", Color.FromHex("#0C00B3")));
                items.Add(this.CreateColorButtonExt("#7500E7", Color.FromHex("#7500E7")));
                items.Add(this.CreateColorButtonExt("#D400CF", Color.FromHex("#D400CF")));
            }
            else
            {
                items.Insert(0, this.CreateColorButtonExt("#FFFFFE", Color.FromHex("#FFFFFE")));
                items.Insert(0, this.CreateColorButtonExt("#000000", Color.FromHex("#000000")));
                items.Insert(0, this.CreateColorButtonExt("#E00009", Color.FromHex("#E00009")));
                items.Insert(0, this.CreateColorButtonExt("#FF8200", Color.FromHex("#FF8200")));
                items.Insert(0, this.CreateColorButtonExt("#FFD900", Color.FromHex("#FFD900")));
                items.Insert(0, this.CreateColorButtonExt("#75D302", Color.FromHex("#75D302")));
                items.Insert(0, this.CreateColorButtonExt("#0EA400", Color.FromHex("#0EA400")));
                items.Insert(0, this.CreateColorButtonExt("#00B09F", Color.FromHex("#00B09F")));
                items.Insert(0, this.CreateColorButtonExt("#0C00B3", Color.FromHex("#0C00B3")));
                items.Insert(0, this.CreateColorButtonExt("#7500E7", Color.FromHex("#7500E7")));
                items.Insert(0, this.CreateColorButtonExt("#D400CF", Color.FromHex("#D400CF")));
            }
        }

        private void InitializeSubToolBarOnDemand()
        {
            // Builds the shared sub-toolbar once, only while its collection is still empty. The
            // color swatches, alignment actions and link actions all go into one collection and
            // are told apart by ParentGroup; the close button goes into the grid instead. Each
            // opener calls this before showing its group.
            var items = this.toolbarContainer.SubToolbar.ToolbarItems;
            if (items.Count == 0)
            {
                this.InitializeColorSubToolbar(items);
                this.CreateCloseButton();
                this.InitializeAlignmentToolbar(this.toolbarContainer.SubToolbar.ToolbarItems);
                this.InitializeHyperlinkToolbar(this.toolbarContainer.SubToolbar.ToolbarItems);
            }
        }

        private SfButtonItemExt CreateColorButtonExt(string name, Color backgroundColor)
        {
            // A swatch item. ParentGroup "color" puts it in the color group, Name carries the hex
            // value used when applying it, BackgroundColor paints it, and SetColorBorder outlines
            // its 36-unit Border.
            var item = new SfButtonItemExt(this.richTextEditor) { ParentGroup = "color", Name = name, BackgroundColor = backgroundColor };
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = GetColorName(name); 
            item.Border.VerticalOptions = LayoutOptions.Center;
            item.Border.WidthRequest = item.Border.HeightRequest = 36;
            item.Clicked += Colorbtn_Clicked;
            return item;
        }
        private string GetColorName(string name)
        {
            // Maps each swatch hex value to the automation id written below, exactly as spelled
            // there. Any value outside the eleven cases gives an empty id.
            string buttonName = "";
            switch(name)
            {
                case "#FFFFFE":
                    buttonName = "White";
                    break;
                case "#000000":
                    buttonName = "Black";
                    break;
                case "#E00009":
                    buttonName = "Red";
                    break;
                case "#FF8200":
                    buttonName = "Orange";
                    break;
                case "#FFD900":
                    buttonName = "Yellow";
                    break;
                case "#75D302":
                    buttonName = "LightGreen";
                    break;
                case "#0EA400":
                    buttonName = "DrakGreen";
                    break;
                case "#00B09F":
                    buttonName = "PersianGreen";
                    break;
                case "#0C00B3":
                    buttonName = "Blue";
                    break;
                case "#7500E7":
                    buttonName = "Violet";
                    break;
                case "#D400CF":
                    buttonName = "Pink";
                    break;
            }
            return buttonName;
        }
        #region Alignment internals

        /// <summary>
        /// InitializeAlignmentToolbar methods
        /// </summary>
        /// <param name="items">Returns the toolbar item collection</param>
        private void InitializeAlignmentToolbar(SfToolbarItemCollection items)
        {
            // Adds the four alignment actions in the order left, center, right, justify, all with
            // ParentGroup "align". They become visible only through DisplayAlignmentSubToolBar.
            items.Add(this.CreateLeftAlignmentButton());
            items.Add(this.CreateCenterAlignmentButton());
            items.Add(this.CreateRightAlignmentButton());
            items.Add(this.CreateJustifyAlignmentButton());
        }

        private SfToolbarItem CreateLeftAlignmentButton()
        {
            // Each alignment action uses the same glyph that UpdateAlignment shows on the main
            // button for that alignment, and calls the matching editor method.
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += LeftAlignment_Clicked;
            item.Button.Text = this.LeftAlignment;
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "LeftAlignment";
            item.ParentGroup = "align";
            this.CreateAlignmentButton(item);
            return item;
        }

        private SfToolbarItem CreateCenterAlignmentButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += CenterAlignment_Clicked;
            item.Button.Text = this.CenterAlignment;
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "CenterAlignment";
            this.CreateAlignmentButton(item);
            item.ParentGroup = "align";
            return item;
        }

        private SfToolbarItem CreateRightAlignmentButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += RightAlignment_Clicked;
            item.Button.Text = this.RightAlignment;
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "RightAlignment";
            item.ParentGroup = "align";
            this.CreateAlignmentButton(item);
            return item;
        }

        private SfToolbarItem CreateJustifyAlignmentButton()
        {
            SfToolbarItem item = new SfToolbarItem(this.richTextEditor);
            item.Clicked += JustifyAlignment_Clicked;
            item.Button.Text = this.Justify;
            AutomationProperties.SetIsInAccessibleTree(item.Button, true);
            item.Button.AutomationId = "JustifyAlignment";
            item.ParentGroup = "align";
            this.CreateAlignmentButton(item);
            return item;
        }

        private void CreateAlignmentButton(SfToolbarItem childAlignment)
        {
            // Shared look of the alignment actions: icon font, toolbar colors and size 18, with
            // none of the UWP padding that CreateHyperlinkButton adds.
            childAlignment.Button.FontFamily = this.Font;
            childAlignment.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            childAlignment.Button.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            childAlignment.Button.FontSize = 18;
        }

        private void BoldButton_Clicked(object sender, EventArgs e)
        {
            // Formatting handlers first close any open sub-toolbar and reset the opener buttons'
            // backgrounds through HideColorSubToolBar, then call the editor command.
            this.HideColorSubToolBar();
            this.richTextEditor.ToggleBold();
        }

        private void Alignment_Clicked(object sender, EventArgs e)
        {
            // Attached only to the non-UWP alignment button. It builds the sub-toolbar on first
            // use, shows the "align" group and records "Alignment" in toolbarParent.
            this.InitializeSubToolBarOnDemand();
            this.DisplayAlignmentSubToolBar("Alignment");
        }
        #endregion


        #region Desktop UI
        /// <summary>
        /// CreateFontAlignmentItem method
        /// </summary>
        private void CreateFontAlignmentItem()
        {
            // UWP alignment combo box. Its items come from DataSourceViewModel.DataCollection, and
            // each row shows the IconText glyph beside the Text label; the closed box shows
            // IconText through DisplayMemberPath. FontAlignment_SelectionChanged matches on Text,
            // and UpdateAlignment selects by value or index, so both depend on that collection's
            // contents and order. The box is always appended, whatever the flow direction.
            this.alignmentCombobox = new SfComboBoxExt(this.richTextEditor);
            this.alignmentCombobox.ComboBox.SelectionChanged += this.FontAlignment_SelectionChanged;
            this.alignmentCombobox.ComboBox.DropDownOpen += this.Alignment_DropDownOpened;            
            DataSourceViewModel dataSource = new DataSourceViewModel();
            this.alignmentCombobox.ComboBox.BindingContext = dataSource;
            DataTemplate template = new DataTemplate(() =>
            {
                // Runs for each drop-down row, giving every row its own button and label bound to
                // that row's item.
                StackLayout stackLayout = new StackLayout();
                stackLayout.Orientation = StackOrientation.Horizontal;
                SfButton btn = new SfButton();
                btn.SetBinding(SfButton.TextProperty, "IconText");
                btn.FontFamily = this.Font;
                btn.FontSize = 16;
                btn.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
                btn.BackgroundColor = Color.Transparent;
                btn.BorderWidth = 0;
                Label textLbl = new Label { FontSize = 16 };
                textLbl.SetBinding(Label.TextProperty, "Text");
                stackLayout.Children.Add(btn);
                stackLayout.Children.Add(textLbl);                
                return new ViewCell() { View = stackLayout };
            });
            this.alignmentCombobox.ComboBox.DisplayMemberPath = "IconText";
            this.alignmentCombobox.ComboBox.ItemTemplate = template;
            this.alignmentCombobox.ComboBox.DataSource = dataSource.DataCollection;           
            this.SetStyleForAlingmentComboBox();
            this.toolbar.ToolbarItems.Add(alignmentCombobox);
            this.DisableButton(this.alignmentCombobox.ComboBox);
        }

        private void SetStyleForAlingmentComboBox()
        {           
            // The closed box starts on the left-alignment glyph in the icon font. On UWP the
            // drop-down is 170 wide, while the box itself requests 70.
            this.alignmentCombobox.ComboBox.Text = LeftAlignment;
            this.alignmentCombobox.ComboBox.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            this.alignmentCombobox.ComboBox.DropDownCornerRadius = 0;
            this.alignmentCombobox.ComboBox.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            this.alignmentCombobox.ComboBox.FontFamily = this.Font;
            this.alignmentCombobox.ComboBox.TextSize = 16;
            if (Device.RuntimePlatform == "UWP")
            {
                this.alignmentCombobox.ComboBox.DropDownBackgroundColor = Color.FromHex("#FFFFFF");
                this.alignmentCombobox.ComboBox.SelectedDropDownItemColor = Color.FromHex("#BDBDBD");
                this.alignmentCombobox.ComboBox.DropDownWidth = 170;
            }
            this.alignmentCombobox.ComboBox.WidthRequest = 70;
            this.alignmentCombobox.ComboBox.IsSelectedItemsVisibleInDropDown = true;
            this.alignmentCombobox.ComboBox.ShowBorder = false;
        }

        private void CreateFontSizeItemforUWP()
        {
            // UWP font size combo box over the same list the picker uses. SelectedIndex 2 selects
            // "12", the same default the non-UWP button shows. It is always appended, whatever the
            // flow direction.
            this.fontSizeCombobox = new SfComboBoxExt(this.richTextEditor);
            this.fontSizeCombobox.ComboBox.SelectionChanged += this.ComboBox_SelectionChanged;
            this.fontSizeCombobox.ComboBox.DropDownOpen += this.FontSizeComboBox_DropDownOpen;
            this.fontSizeCombobox.ComboBox.ComboBoxSource = this.InitializeFontSize();
            this.fontSizeCombobox.ComboBox.Text = "12";
            this.fontSizeCombobox.ComboBox.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            this.fontSizeCombobox.ComboBox.DropDownCornerRadius = 0;
            this.fontSizeCombobox.ComboBox.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            this.fontSizeCombobox.ComboBox.FontFamily = this.Font;
            this.fontSizeCombobox.ComboBox.TextSize = 16;
            this.fontSizeCombobox.ComboBox.DropDownBackgroundColor = Color.FromHex("#FFFFFF");
            this.fontSizeCombobox.ComboBox.SelectedDropDownItemColor = Color.FromHex("#BDBDBD");
            this.fontSizeCombobox.ComboBox.DropDownWidth = 70;
            this.fontSizeCombobox.ComboBox.WidthRequest = 80;
            this.fontSizeCombobox.ComboBox.IsSelectedItemsVisibleInDropDown = true;
            this.fontSizeCombobox.ComboBox.ShowBorder = false;
            this.fontSizeCombobox.ComboBox.SelectedIndex = 2;
            this.toolbar.ToolbarItems.Add(fontSizeCombobox);
            this.DisableButton(this.fontSizeCombobox.ComboBox);
        }

        private void FontSizeComboBox_DropDownOpen(object sender, EventArgs e)
        {
            // Opening the size list hides both UWP color panels and closes the alignment
            // drop-down, so the list does not open on top of them.
            if (this.FontColorGrid != null)
            {
                this.FontColorGrid.IsVisible = false;
            }
            if (this.BackColorGrid != null)
            {
                this.BackColorGrid.IsVisible = false;
            }
            if (this.alignmentCombobox != null)
            {
                this.alignmentCombobox.ComboBox.IsDropDownOpen = false;
            }
        }

        private void CreateFontStyleItemforUWP()
        {
            // UWP paragraph format combo box over InitializeHeadingStyle's list. SelectedIndex 6
            // selects the Paragraph label, the last of the seven localized names.
            this.fontStylecombobox = new SfComboBoxExt(this.richTextEditor);
            this.fontStylecombobox.ComboBox.SelectionChanged += this.FontStyleComboBox_SelectionChanged;
            this.fontStylecombobox.ComboBox.DropDownOpen += this.FontStyleComboBox_DropDownOpen;
            this.fontStylecombobox.ComboBox.ComboBoxSource = this.InitializeHeadingStyle();
            this.fontStylecombobox.ComboBox.Text = "12";
            this.fontStylecombobox.ComboBox.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            this.fontStylecombobox.ComboBox.DropDownCornerRadius = 0;
            this.fontStylecombobox.ComboBox.TextColor = this.richTextEditor.ToolbarSettings.TextColor;
            this.fontStylecombobox.ComboBox.FontFamily = this.Font;
            this.fontStylecombobox.ComboBox.TextSize = 16;
            this.fontStylecombobox.ComboBox.DropDownBackgroundColor = Color.FromHex("#FFFFFF");
            this.fontStylecombobox.ComboBox.SelectedDropDownItemColor = Color.FromHex("#BDBDBD");
            this.fontStylecombobox.ComboBox.DropDownWidth = 140;
            this.fontStylecombobox.ComboBox.WidthRequest = 140;
            this.fontStylecombobox.ComboBox.IsSelectedItemsVisibleInDropDown = true;
            this.fontStylecombobox.ComboBox.ShowBorder = false;
            this.fontStylecombobox.ComboBox.SelectedIndex = 6;
            this.toolbar.ToolbarItems.Add(fontStylecombobox);
            this.DisableButton(this.fontStylecombobox.ComboBox);
        }

        private void FontStyleComboBox_DropDownOpen(object sender, EventArgs e)
        {
            // Same hiding as FontSizeComboBox_DropDownOpen: both color panels and the alignment
            // drop-down close when the format list opens.
            if (this.FontColorGrid != null)
            {
                this.FontColorGrid.IsVisible = false;
            }
            if (this.BackColorGrid != null)
            {
                this.BackColorGrid.IsVisible = false;
            }
            if (this.alignmentCombobox != null)
            {
                this.alignmentCombobox.ComboBox.IsDropDownOpen = false;
            }
        }


        private void FontStyleComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Applies the chosen format through SetParagraphStyle, which turns the localized label
            // into a tag.
            this.HideColorSubToolBar();
            this.SetParagraphStyle(this.fontStylecombobox.ComboBox.SelectedItem.ToString());
        }

        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Appends "pt" to the chosen entry, so "18" becomes SetFontSize("18pt"), then writes
            // the bare number back to the item's Text.
            this.HideColorSubToolBar();
            this.richTextEditor.SetFontSize(e.Value.ToString() + "pt");
            this.fontSizeCombobox.Text = e.Value.ToString();
        }

        private void FontAlignment_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Dispatches on the row's Text. A Text outside the four cases, or a value that is not
            // AlignmentButtonDataSource, changes nothing. The case strings must match both the
            // Text values in DataSourceViewModel and the SelectedValue strings in UpdateAlignment.
            this.HideColorSubToolBar();
            if (e.Value != null && e.Value is AlignmentButtonDataSource)
            {
                var data = (e.Value as AlignmentButtonDataSource).Text;
                switch (data)
                {
                    case "Align Left":
                        this.richTextEditor.AlignLeft();
                        break;
                    case "Align Center":
                        this.richTextEditor.AlignCenter();
                        break;
                    case "Align Right":
                        this.richTextEditor.AlignRight();
                        break;
                    case "Justify":
                        this.richTextEditor.AlignFull();
                        break;
                }
            }
        }

        #endregion

        private void FontSize_Changed(object sender, EventArgs e)
        {
            // Select handler of the size picker footer. It applies SelectedItem with "pt" appended
            // (for example "24" becomes "24pt"), shows the number on the button and closes the
            // picker.
            this.HideColorSubToolBar();
            this.richTextEditor.SetFontSize(this.sizePicker.SelectedItem.ToString() + "pt");
            this.fontSizeButton.Text = this.sizePicker.SelectedItem.ToString();
            this.sizePicker.IsOpen = false;
        }

        private void BackcolorButton_Clicked(object sender, EventArgs e)
        {
            // Opens the highlight color choices. Off UWP it builds the sub-toolbar if needed,
            // shows the color group and outlines the swatch equal to the button's current border
            // color. On UWP it creates the highlight panel on the first click, toggles it and
            // hides the font color panel, so only one panel is open. toolbarParent = "BgColor"
            // makes the next swatch click set a highlight.
            this.toolbarParent = "BgColor";
            if (Device.RuntimePlatform != "UWP")
            {
                this.InitializeSubToolBarOnDemand();
                this.DisplayColorSubToolBar("BgColor");
                this.SetColorBorder(this.backcolorButton.Border.BorderColor);
            }
            else
            {
                if (this.BackColorGrid == null)
                {
                    this.InitializeHighlightColorGrid();
                }
                // BackColorGrid is always set here after the lazy creation, so this simply
                // toggles: hidden becomes visible and visible becomes hidden.
                if ((this.BackColorGrid != null) && (!this.BackColorGrid.IsVisible))
                {
                    this.BackColorGrid.IsVisible = true;                                  
                }
                else
                {
                    this.BackColorGrid.IsVisible = false;
                }
                if ((this.FontColorGrid != null) && (this.FontColorGrid.IsVisible))
                {
                    this.FontColorGrid.IsVisible = false;
                }
            }
        }

        private void FontColorButton_Clicked(object sender, EventArgs e)
        {
            // Mirror of BackcolorButton_Clicked for text color. "FontColor" is the only
            // toolbarParent value that makes a swatch click call SetFontColor.
            this.toolbarParent = "FontColor";
            if (Device.RuntimePlatform != "UWP")
            {
                this.InitializeSubToolBarOnDemand();
                this.DisplayColorSubToolBar("FontColor");
                this.SetColorBorder(this.fontColorButton.Border.BorderColor);
            }
            else
            {
                if (this.FontColorGrid == null)
                {
                    this.InitializeFontColorGrid();
                }
                if ((this.FontColorGrid != null) && (!this.FontColorGrid.IsVisible))
                {                    
                    this.FontColorGrid.IsVisible = true;                  
                }
                else
                {
                    this.FontColorGrid.IsVisible = false;
                }
                if ((this.BackColorGrid != null) && (this.BackColorGrid.IsVisible))
                {
                    this.BackColorGrid.IsVisible = false;
                }
            }
        }

        private void UnderlineButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.ToggleUnderline();
        }

        private void ItalicButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.ToggleItalic();
        }

        private void FontStyle_SelectionChanged(object sender, EventArgs e)
        {
            // Select handler of the format picker footer. It applies the chosen label, shows it on
            // the button and closes the picker.
            this.HideColorSubToolBar();
            this.SetParagraphStyle(this.stylePicker.SelectedItem.ToString());
            this.fontStyleButton.Text = this.stylePicker.SelectedItem.ToString();
            this.stylePicker.IsOpen = false;
        }

        private void SetParagraphStyle(string styleName)
        {
            // Maps a localized format label back to the tag the editor expects: Heading1–4 to
            // h1–h4, Code to code and Quotation to blockquote. Anything else, including the
            // Paragraph label or an unknown string, falls through to p.
            if (styleName == RichTextEditorResourceManager.Heading1)
            {
                this.richTextEditor.SetParagraphFormat("h1");
            }
            else if (styleName == RichTextEditorResourceManager.Heading2)
            {
                this.richTextEditor.SetParagraphFormat("h2");
            }
            else if (styleName == RichTextEditorResourceManager.Heading3)
            {
                this.richTextEditor.SetParagraphFormat("h3");
            }
            else if (styleName == RichTextEditorResourceManager.Heading4)
            {
                this.richTextEditor.SetParagraphFormat("h4");
            }
            else if (styleName == RichTextEditorResourceManager.Code)
            {
                this.richTextEditor.SetParagraphFormat("code");
            }
            else if (styleName == RichTextEditorResourceManager.Quotation)
            {
                this.richTextEditor.SetParagraphFormat("blockquote");
            }
            else
            {
                this.richTextEditor.SetParagraphFormat("p");
            }
        }

        private void NumberedListButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.ToggleNumberedList();
        }

        private void BulletListButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.ToggleBulletList();
        }

        private void ClearFormatButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.ClearFormat();
        }

        private void IncreaseIndentButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.IncreaseIndent();
        }

        private void DecreaseIndentButton_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.DecreaseIndent();
        }

        internal void Colorbtn_Clicked(object sender, EventArgs e)
        {
            // Applies a swatch color for whichever button opened the choices. Off UWP, the sender
            // is a sub-toolbar swatch item whose Name is its hex string, for example "#E00009". On
            // UWP, the sender is taken as an SfButton, its BackgroundColor is converted with
            // GetHexString, and the open panel is hidden. In both cases toolbarParent decides:
            // "FontColor" sets the text color, and any other value sets the highlight.
            this.HideColorSubToolBar();
            if (Device.RuntimePlatform != "UWP")
            {
                if (this.toolbarParent == "FontColor")
                {
                    this.richTextEditor.SetFontColor((sender as SfToolbarItem).Name);
                }
                else
                {
                    this.richTextEditor.SetHighlightColor((sender as SfToolbarItem).Name);
                }
            }
            else
            {
               string color = this.GetHexString((sender as Syncfusion.XForms.Buttons.SfButton).BackgroundColor);
                if (this.toolbarParent == "FontColor")
                {
                    this.richTextEditor.SetFontColor(color);
                    this.FontColorGrid.IsVisible = false;
                }
                else
                {
                    this.richTextEditor.SetHighlightColor(color);
                    this.BackColorGrid.IsVisible = false;
                }
            }
        }

        private string GetHexString(Color color)
        {
            // Formats a color as #RRGGBB from its 0–1 channels, truncating each to an integer and
            // dropping alpha. Example: R 1.0, G 0.5, B 0 gives 255, 127 (127.5 truncated) and 0,
            // so "#FF7F00".
            int r = (int)(color.R * 255);
            int g = (int)(color.G * 255);
            int b = (int)(color.B * 255);
            return string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        private void SetColorBorder(Color borderColor)
        {
            // Marks the swatch whose BackgroundColor equals borderColor with a white inner border
            // and a blue outer border, and resets every other swatch. Callers pass the color
            // button's Border.BorderColor, which the Update methods set to the current color or to
            // Transparent. With Transparent, no swatch matches and all are reset.
            if (this.toolbarContainer != null && this.toolbarContainer.SubToolbar.ToolbarItems != null)
            {
                foreach (SfToolbarItem item in this.toolbarContainer.SubToolbar.ToolbarItems)
                {
                    var buttonItem = item as SfButtonItemExt;
                    // Only SfButtonItemExt items are considered, so the alignment and link actions
                    // are skipped. An item named "default" is left unchanged.
                    if (buttonItem != null && buttonItem.Name != "default")
                    {
                        if (buttonItem.BackgroundColor.Equals(borderColor))
                        {
                            buttonItem.Button.BorderWidth = 1;
                            buttonItem.Button.BorderColor = Color.White;
                            buttonItem.Border.BorderColor = Color.FromHex("#046EE4");
                        }
                        else
                        {
                            buttonItem.Button.BorderColor = Color.FromHex("#CDCDCD");
                            buttonItem.Border.BorderColor = Color.Transparent;
                        }
                    }
                }
            }
        }

        private void LeftAlignment_Clicked(object sender, EventArgs e)
        {
            // Sub-toolbar alignment actions close the sub-toolbar, then align. The main button's
            // glyph is changed by UpdateAlignment, not here.
            this.HideColorSubToolBar();
            this.richTextEditor.AlignLeft();
        }

        private void CenterAlignment_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.AlignCenter();
        }

        private void RightAlignment_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.AlignRight();
        }

        private void JustifyAlignment_Clicked(object sender, EventArgs e)
        {
            this.HideColorSubToolBar();
            this.richTextEditor.AlignFull();            
        }
        private void Alignment_DropDownOpened(object sender, EventArgs e)
        {
            // UWP only: opening the alignment list hides both color panels and closes the format
            // drop-down.
            if (Device.RuntimePlatform == "UWP")
            {
                if (this.FontColorGrid != null)
                {
                    this.FontColorGrid.IsVisible = false;
                }
                if (this.BackColorGrid != null)
                {
                    this.BackColorGrid.IsVisible = false;
                }
                if (this.fontStylecombobox != null)
                {
                    this.fontStylecombobox.ComboBox.IsDropDownOpen = false;                    
                }                
            }
        }
        internal void OnColorToolbarItemChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Copies items added to the observed collection into the sub-toolbar, except on iOS
            // and macOS. Only Add actions are handled; removals, replacements and resets change
            // nothing. Each new item must be an SfToolbarItem, or the typed loop throws
            // InvalidCastException.
            if (Device.RuntimePlatform != "iOS" && Device.RuntimePlatform != "macOS")
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (SfToolbarItem item in e.NewItems)
                    {
                        this.toolbarContainer.SubToolbar.ToolbarItems.Add(item);
                    }
                }
            }
        }

        internal void HideColorSubToolBar()
        {
            // Closes the sub-toolbar grid and returns the buttons that open it (font color,
            // highlight and, off UWP, alignment) to the toolbar background. The formatting
            // handlers call this first, so a choice panel does not stay open after another
            // command.
            if (this.toolbarContainer.SubToolbar != null)
            {
                this.toolbarContainer.SubToolbarGrid.IsVisible = false;                
            }
            if (this.fontColorButton != null)
            {
                this.fontColorButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            }

            if (this.backcolorButton != null)
            {
                this.backcolorButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            }
            if (Device.RuntimePlatform != "UWP" && this.alignmentButton != null)
            {
                this.alignmentButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
            }
        }

        internal void DisplayColorSubToolBar(string parent)
        {
            // Shows the sub-toolbar with only the "color" group visible. Unlike
            // DisplayAlignmentSubToolBar, it does not set toolbarParent, so its callers set that
            // first.
            this.toolbarContainer.SubToolbar.parentItem = parent;
            this.toolbarContainer.SubToolbarGrid.IsVisible = true;
            this.ShowToolbarItems(this.toolbarContainer.SubToolbar.ToolbarItems, "color");
        }

        private void ShowToolbarItems(SfToolbarItemCollection toolbarItems, string group)
        {
            // Shows the items whose ParentGroup equals group and hides all others; an item with no
            // ParentGroup is hidden too.
            foreach (SfToolbarItem item in toolbarItems)
            {
                if (item.ParentGroup != group)
                {
                    this.ToggleVisibility(item, false);
                }
                else
                {
                    this.ToggleVisibility(item, true);
                }
            }
        }

        private void ToggleVisibility(SfToolbarItem item, bool visibility)
        {
            // SfButtonItemExt swatches are drawn inside a Border, so the border is hidden along
            // with the button; plain items have only the button.
            item.Button.IsVisible = visibility;

            if (item is SfButtonItemExt buttonItemExt)
            {
                buttonItemExt.Border.IsVisible = visibility;
            }
        }

        internal void DisplayAlignmentSubToolBar(string parent)
        {
            // Shows the "align" group and records parent in toolbarParent.
            this.toolbarParent = parent;
            this.toolbarContainer.SubToolbar.parentItem = parent;
            this.toolbarContainer.SubToolbarGrid.IsVisible = true;
            this.ShowToolbarItems(this.toolbarContainer.SubToolbar.ToolbarItems, "align");
        }

        internal void UpdateToolbar(SfToolbarStatus status)
        {
            // Refreshes the toolbar controls from the editor's status and does nothing at all when
            // the editor is read-only. The work is queued with BeginInvokeOnMainThread, so it can
            // be called from any thread and returns before the controls change. The sub-toolbar is
            // hidden first, and the hyperlink step runs last so it can reopen the link actions
            // when the status reports a link.
            if (!this.richTextEditor.ReadOnly)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.toolbarContainer.HideSubToolbar();
                    this.UpdateToolbarItem(this.boldButton, status.bold);
                    this.UpdateToolbarItem(this.italicButton, status.italic);
                    this.UpdateToolbarItem(this.underlineButton, status.underline);
                    this.UpdateFontColor(status);
                    this.UpdateBackColor(status);
                    this.UpdateFontSize(status);
                    this.UpdateToolbarItem(this.numberListButton, status.orderedlist);
                    this.UpdateToolbarItem(this.bulletListButton, status.unorderedlist);
                    this.UpdateAlignment(status);
                    this.UpdateFontStyle(status);
                    if (Device.RuntimePlatform == "UWP")
                    {
                        this.UpdateUndoRedoStatus();
                    }
                    this.UpdateHyperlinkToolbar(status.createlink);
                });
            }
        }

        private void UpdateHyperlinkToolbar(bool createlink)
        {
            // When the status reports a link, fills the popup entries from the editor and shows
            // the hyperlink action group. The text entry exists only when hyperlinks were enabled,
            // so the null check skips everything otherwise.
            if (createlink && this.HyperLinkTextEntry != null)
            {
                this.HyperLinkTextEntry.Text = this.richTextEditor.TitleText;
                this.HyperLinkUrlEntry.Text = this.richTextEditor.URLString;
                this.InitializeSubToolBarOnDemand();
                this.toolbarParent = "hyperlink";
                this.toolbarContainer.SubToolbar.parentItem = "hyperlink";
                this.toolbarContainer.SubToolbarGrid.IsVisible = true;
                this.ShowToolbarItems(this.toolbarContainer.SubToolbar.ToolbarItems, "hyperlink");
            }
        }

        private void UpdateUndoRedoStatus()
        {
            // UWP undo and redo: each button is enabled with toolbar colors when the editor
            // reports EnableUndo or EnableRedo, and is otherwise disabled with the same greyed
            // colors used at creation. A button that was not created is skipped.
            if (!this.richTextEditor.ReadOnly)
            {
                if (this.richTextEditor.EnableUndo && this.UndoButton != null)
                {                   
                    this.UndoButton.Button.IsEnabled = true;
                    this.UndoButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.UndoButton.Button.BorderColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.UndoButton.Button.TextColor = Color.FromHex("#DE333333");
                }
                else if (this.UndoButton != null)
                {                   
                    this.UndoButton.Button.IsEnabled = false;
                    this.UndoButton.Button.BackgroundColor = Color.FromHex("#FAFAF9");
                    this.UndoButton.Button.BorderColor = Color.FromHex("#FAFAF9");
                    this.UndoButton.Button.TextColor = Color.FromHex("#4D333333");
                }

                if (this.richTextEditor.EnableRedo && this.RedoButton != null)
                {                   
                    this.RedoButton.Button.IsEnabled = true;
                    this.RedoButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.RedoButton.Button.BorderColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.RedoButton.Button.TextColor = Color.FromHex("#DE333333");
                }
                else if (this.RedoButton != null)
                {                   
                    this.RedoButton.Button.IsEnabled = false;
                    this.RedoButton.Button.BackgroundColor = Color.FromHex("#FAFAF9");
                    this.RedoButton.Button.BorderColor = Color.FromHex("#FAFAF9");
                    this.RedoButton.Button.TextColor = Color.FromHex("#4D333333");
                }
            }
        }

        private void UpdateToolbarItem(SfToolbarItem item, bool isEnabled)
        {
            // Sets the checked state that ApplyVSMToButton maps to TOGGLE_COLOR. A null item, for
            // an option that was left out, is ignored.
            if (item != null)
            {
                if (isEnabled)
                {
                    item.Button.IsChecked = true;
                }
                else
                {
                    item.Button.IsChecked = false;
                }
            }
        }

        private void UpdateFontSize(SfToolbarStatus status)
        {
            // Shows status.fontsize with "pt" removed, so "14pt" becomes "14"; a null or empty
            // size falls back to "12". Off UWP the picker's SelectedItem is set too, so the next
            // opening preselects it.
            if (this.fontSizeButton != null || this.fontSizeCombobox != null)
            {
                if (!string.IsNullOrEmpty(status.fontsize))
                {
                    if (Device.RuntimePlatform != "UWP")
                    {
                        this.sizePicker.SelectedItem = this.fontSizeButton.Text = status.fontsize.Replace("pt", "");
                    }
                    else
                    {
                        this.fontSizeCombobox.ComboBox.Text = status.fontsize.Replace("pt", "");
                    }
                }
                else
                {
                    if (Device.RuntimePlatform != "UWP")
                    {
                        this.sizePicker.SelectedItem = this.fontSizeButton.Text = "12";
                    }
                    else
                    {
                        this.fontSizeCombobox.ComboBox.Text = "12";
                    }
                }
            }
        }

        private void UpdateFontColor(SfToolbarStatus status)
        {
            // Marks the font color button. A non-empty color other than "000000", when the status
            // is not inside a link, sets the outer border to that color and the background to
            // TOGGLE_COLOR. Otherwise the borders go transparent and the background returns to the
            // toolbar color. Both branches reset the font size to 18 on Android and 24 elsewhere.
            // SetColorBorder later matches swatches against the border color set here.
            if (this.fontColorButton != null)
            {
                if (!string.IsNullOrEmpty(status.fontcolor) && status.fontcolor != "000000" && !status.createlink)
                {
                    this.fontColorButton.Border.BorderColor = Color.FromHex(status.fontcolor);
                    this.fontColorButton.Button.BorderColor = Color.White;
                    this.fontColorButton.Button.BackgroundColor = TOGGLE_COLOR;
                    if (Device.RuntimePlatform == "Android")
                    {
                        this.fontColorButton.Button.FontSize = 18;
                    }
                    else
                    {
                        this.fontColorButton.Button.FontSize = 24;
                    }
                }
                else
                {
                    this.fontColorButton.Button.BorderColor = Color.Transparent;
                    this.fontColorButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    this.fontColorButton.Border.BorderColor = Color.Transparent;
                    if (Device.RuntimePlatform == "Android")
                    {
                        this.fontColorButton.Button.FontSize = 18;

                    }
                    else
                    {
                        this.fontColorButton.Button.FontSize = 24;

                    }
                }
            }
        }

        private void UpdateBackColor(SfToolbarStatus status)
        {
            // Same as UpdateFontColor, but for the highlight button: "FFFFFE" is the no-highlight
            // value, the same as the white swatch without "#", and there is no exception for
            // links.
            if (this.backcolorButton != null)
            {
                if (!string.IsNullOrEmpty(status.backgroundcolor) && status.backgroundcolor != "FFFFFE")
                {
                    this.backcolorButton.Border.BorderColor = Color.FromHex(status.backgroundcolor);
                    this.backcolorButton.Button.BorderColor = Color.White;
                    this.backcolorButton.Button.BackgroundColor = TOGGLE_COLOR;
                    if (Device.RuntimePlatform == "Android")
                    {
                        this.backcolorButton.Button.FontSize = 18;
                    }
                    else
                    {
                        this.backcolorButton.Button.FontSize = 24;
                    }
                }
                else
                {
                    this.backcolorButton.Border.BorderColor = Color.Transparent;
                    this.backcolorButton.Button.BorderColor = Color.Transparent;
                    this.backcolorButton.Button.BackgroundColor = this.richTextEditor.ToolbarSettings.BackgroundColor;
                    if (Device.RuntimePlatform == "Android")
                    {
                        this.backcolorButton.Button.FontSize = 18;

                    }
                    else
                    {
                        this.backcolorButton.Button.FontSize = 24;

                    }

                }
            }
        }

        private void UpdateFontStyle(SfToolbarStatus status)
        {
            // Shows the current block format by mapping the tags h1–h4, code, blockquote and p in
            // status.formats to their localized labels. Off UWP the picker selection and the
            // button text change, and the button text is bold only for headings. An empty status
            // or an unlisted tag leaves the display as it was.
            if (this.fontStyleButton != null || this.fontStylecombobox != null)
            {
                if (!string.IsNullOrEmpty(status.formats))
                {
                    switch (status.formats)
                    {
                        case "h1":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Heading1;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Heading1;
                            }
                            break;
                        case "h2":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Heading2;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Heading2;
                            }
                            break;
                        case "h3":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Heading3;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Heading3;
                            }
                            break;
                        case "h4":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Heading4;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Heading4;
                            }
                            break;
                        case "code":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Code;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.None;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Code;
                            }
                            break;
                        case "blockquote":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Quotation;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.None;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Quotation;
                            }
                            break;
                        case "p":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.stylePicker.SelectedItem = this.fontStyleButton.Text = RichTextEditorResourceManager.Paragraph;
                                this.fontStyleButton.Button.FontAttributes = FontAttributes.None;
                            }
                            else
                            {
                                this.fontStylecombobox.ComboBox.Text = RichTextEditorResourceManager.Paragraph;
                            }
                            break;
                    }
                }
            }
        }

        private void UpdateAlignment(SfToolbarStatus status)
        {
            // Shows the current alignment: off UWP by swapping the main button's glyph, on UWP by
            // selecting a combo box entry. Left and right are selected by value ("Align Left",
            // "Align Right"), center and justify by index (1 and 3), so those indexes must match
            // the entries' positions in DataSourceViewModel.DataCollection. An unlisted value
            // changes nothing. An empty one resets to left, or on UWP to right when the editor
            // flows right to left.
            if (this.alignmentButton != null || this.alignmentCombobox != null)
            {
                if (!string.IsNullOrEmpty(status.alignments))
                {
                    switch (status.alignments)
                    {
                        case "justifyleft":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.alignmentButton.Button.Text = this.LeftAlignment;
                            }
                            else
                            {
                                this.alignmentCombobox.ComboBox.SelectedValue = "Align Left";
                            }
                            break;
                        case "justifycenter":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.alignmentButton.Button.Text = this.CenterAlignment;
                            }
                            else
                            {
                                this.alignmentCombobox.ComboBox.SelectedIndex = 1;
                            }
                            break;
                        case "justifyright":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.alignmentButton.Button.Text = this.RightAlignment;
                            }
                            else
                            {
                                this.alignmentCombobox.ComboBox.SelectedValue = "Align Right";
                            }
                            break;
                        case "justifyfull":
                            if (Device.RuntimePlatform != "UWP")
                            {
                                this.alignmentButton.Button.Text = this.Justify;
                            }
                            else
                            {
                                this.alignmentCombobox.ComboBox.SelectedIndex = 3;
                            }
                            break;
                    }
                }
                else
                {
                    if (Device.RuntimePlatform != "UWP")
                    {
                        this.alignmentButton.Button.Text = this.LeftAlignment;
                    }
                    else
                    {
                        if (this.richTextEditor.EffectiveFlowDirection != EffectiveFlowDirection.RightToLeft)
                        {
                            this.alignmentCombobox.ComboBox.SelectedValue = "Align Left";
                        }
                        else
                        {
                            this.alignmentCombobox.ComboBox.SelectedValue = "Align Right";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CollapseComboBox method
        /// </summary>
        internal void CollapseComboBox()
        {
            // Closes all three UWP drop-downs. Each check covers a combo box that was never
            // created, which is every case off UWP.
            if (this.fontSizeCombobox != null)
            {
                this.fontSizeCombobox.comboBox.IsDropDownOpen = false;
            }
            if (this.alignmentCombobox != null)
            {
                this.alignmentCombobox.comboBox.IsDropDownOpen = false;
            }
            if (this.fontStylecombobox != null)
            {
                this.fontStylecombobox.comboBox.IsDropDownOpen = false;
            }
        }

        internal void InsertHyperlink()
        {
            // Insert versus edit is decided by the decline button's label. Only the localized
            // Insert label inserts; any other label, such as "UPDATE" from
            // EditHyperlinkButton_Clicked, edits the existing link.
            if (this.HyperlinkLayout.PopupView.DeclineButtonText == RichTextEditorResourceManager.Insert)
            {
                // The URL entry is passed first and the display text second; their texts reach the
                // editor as typed, empty or not.
                this.richTextEditor.InsertHyperlink(this.HyperLinkUrlEntry.Text, this.HyperLinkTextEntry.Text);
            }
            else
            {
                this.richTextEditor.EditHyperlink(this.HyperLinkUrlEntry.Text, this.HyperLinkTextEntry.Text);
            }            
        }

        #endregion

        /// <summary>
        /// Command behind the popup's decline button. CanExecute always returns true and
        /// CanExecuteChanged is never raised, so the button stays enabled. Execute ignores its
        /// parameter and calls InsertHyperlink on the owning helper, which must be assigned before
        /// the popup is confirmed.
        /// </summary>
        internal class DeclineButtonCustomCommand : ICommand
        {
            internal ToolbarHelper ToolbarHelper;

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {                
                this.ToolbarHelper.InsertHyperlink();
            }
        }
    }
}
