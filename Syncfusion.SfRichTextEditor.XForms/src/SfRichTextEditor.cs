/*
 * Wraps a native rich-text view in a Xamarin.Forms ContentView and lays it out in a grid with a
 * toolbar. Formatting, focus, undo and content commands are forwarded to a platform IFormatter
 * taken from DependencyService. Bindable properties such as Text, HtmlText, ReadOnly, PlaceHolder
 * and BackgroundColor send their changes through static handlers into those same forwarding
 * methods. Each forwarding call does nothing while SFRTEView.NativeObject is null. ToolbarHelper
 * builds the toolbar contents from ToolbarOptions and rebuilds them when the flow direction
 * changes, and OnMeasure estimates the control's size from hidden measuring controls and the
 * toolbar.
 */
using System;
using System.ComponentModel;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Syncfusion.SfPopupLayout.XForms;
using Syncfusion.SfPicker.XForms;
using System.Linq;
using Syncfusion.SfComboBox.XForms;

namespace Syncfusion.XForms.RichTextEditor
{
    [DesignTimeVisible(true)]
    public class SfRichTextEditor : ContentView
    {
        #region Fields
        /// <summary>
        /// Holds the toolbar grid placed in the layout and also the sub toolbar, which
        /// OnToolbarOptionsChanged, OnToolbarSettingsChanged and OnPropertyChanged reach through
        /// it.
        /// </summary>
        private SfToolbarContainer toolbarContainer;
        /// <summary>
        /// Root layout assigned to Content. On platforms other than iOS its children are, in order,
        /// the editor view, the toolbar grid and the two hidden measuring controls, and
        /// OnShowToolbarPropertyChanged depends on the toolbar grid being at index 1.
        /// </summary>
        internal Grid rteContainerGrid;
        /// <summary>
        /// Backs IsFocused. Editor_Focused and Editor_UnFocused set it to true and false; they run
        /// when this class raises its own Focused and Unfocused events.
        /// </summary>
        internal bool isFocused;
        /// <summary>
        /// Hidden label with three lines of text, used only by OnMeasure to get a text height.
        /// </summary>
        internal Label dummyLabel;
        /// <summary>
        /// Hidden icon button used only by OnMeasure; on platforms other than iOS its width sets
        /// the width request under a finite width constraint.
        /// </summary>
        internal SfButton dummyButton;
        private string urlString;
        private string titleText;
        /// <summary>
        /// Read from the element controller each time FlowDirection changes, and then used to
        /// decide whether the native view is switched to right-to-left.
        /// </summary>
        internal EffectiveFlowDirection EffectiveFlowDirection;
        private SfToolbarItemCollection tempCollection;
      
        #endregion

        #region Constructor

        public SfRichTextEditor()
        {
            rteContainerGrid = new Grid();
            SFRTEView = new SfRichTextEditorView(this);
            // Focus changes from the inner view are raised again as this control's Focused and
            // Unfocused events. Those events also drive isFocused through the handlers attached at
            // the end of the constructor.
            SFRTEView.Focused += (sender, args) => RaiseFocuseEvent();
            SFRTEView.Unfocused += (sender, args) => RaiseUnfocuseEvent();
            Toolbar = new SfToolbar(this);
            toolbarContainer = new SfToolbarContainer(Toolbar,this);
            // Assigned only after Toolbar and toolbarContainer exist, because setting it runs
            // OnToolbarSettingsChanged, which writes colours to Toolbar and to
            // toolbarContainer.SubToolbar.
            ToolbarSettings = new ToolbarSettings();
            ToolbarHelper = new ToolbarHelper(Toolbar, this, toolbarContainer);

            // On UWP the toolbar sits on top: row 0 is sized to the toolbar and row 1 takes the
            // remaining height for the editor view. On other platforms the editor fills row 0 and
            // the toolbar takes an auto-sized row 1 below it.
            if (Device.RuntimePlatform == "UWP")
            {
                rteContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                rteContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Grid.SetRow(SFRTEView, 1);
                Grid.SetRowSpan(SFRTEView, 2);
            }
            else
            {
                rteContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                rteContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                Grid.SetRow(SFRTEView, 0);
            }
            rteContainerGrid.Children.Add(SFRTEView);

            // On iOS the toolbar grid is never added to the layout, so the toolbar show/hide code
            // and the toolbar measuring code in this class skip iOS.
            if (Device.RuntimePlatform != "iOS")
            {
                if (Device.RuntimePlatform == "UWP")
                {
                    Grid.SetRow(toolbarContainer.ToolbarGrid, 0);
                }
                else
                {
                    Grid.SetRow(toolbarContainer.ToolbarGrid, 1);
                }
                rteContainerGrid.Children.Add(toolbarContainer.ToolbarGrid);
            }

            // Three lines of text let OnMeasure read the height of three lines. The font is
            // changed on iOS so that the measured height follows the iOS font.
            dummyLabel = new Label { Text = "RTE \n Rte \n Rte", FontSize = 12, IsVisible = false };
            // The icon font differs per platform. The button is never shown and exists only so
            // that OnMeasure can read its width.
            dummyButton = new SfButton() { Text = Device.RuntimePlatform == Device.Android ? "\uE70E" : "\uE70E", FontFamily=Device.RuntimePlatform==Device.iOS?"Font Stepprogress icon":Device.RuntimePlatform==Device.Android? "SfRTE_Font_Fabric.ttf#": "ms-appx:///Syncfusion.SfRichTextEditor.XForms.UWP/Xamarin iOS uwp.ttf# Xamarin iOS uwp", FontSize = 20 ,IsVisible=false};

            if (Device.RuntimePlatform==Device.iOS)
            {
                dummyLabel.FontFamily = "TimesNewRomanPSMT";
                dummyLabel.FontSize = 15;
            }

            // The measuring controls are added after the editor and the toolbar so that the
            // toolbar grid keeps child index 1.
            rteContainerGrid.Children.Add(dummyLabel);
            rteContainerGrid.Children.Add(dummyButton);
            rteContainerGrid.RowSpacing = 0;
            this.Content = rteContainerGrid;

            // These names refer to the Focused and Unfocused events declared in this class.
            // Because these handlers are subscribed first, they run before any handler added after
            // construction whenever RaiseFocuseEvent or RaiseUnfocuseEvent fires.
            Focused += Editor_Focused;
            Unfocused += Editor_UnFocused;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Inner view whose NativeObject is the platform handle passed to every IFormatter call;
        /// while it is null, commands are ignored.
        /// </summary>
        internal SfRichTextEditorView SFRTEView { get; set; }

        internal ToolbarHelper ToolbarHelper { get; set; }

        internal SfToolbar Toolbar {get;set;}

        internal bool EnableUndo { get; set; }

        internal bool EnableRedo { get; set; }

        internal string SelectedText { get; set; }

        /// <summary>
        /// OnTextPropertyChanged compares new Text or HtmlText values against this value and skips
        /// the reload when they are equal.
        /// </summary>
        internal string RawString { get; set; }

        internal string HtmlString { get; set; }
        /// <summary>
        /// Records the last Text or HtmlText value that OnTextPropertyChanged passed to LoadData.
        /// </summary>
        internal string CurrentString { get; set; }
        
        internal string URLString
        {
            get { return urlString; }
            set
            {
				if (!value.Equals("undefined"))
                if (Device.RuntimePlatform == Device.Android)
                {                    
                    urlString = value.Replace("file:///android_asset/","");
                }
                else
                {
                    urlString = value;
                }
            }
        }

        /// <summary>
        /// The string "undefined" is stored as an empty string; any other value, including null, is
        /// stored as given.
        /// </summary>
        internal string TitleText
        {
            get { return titleText; }
            set
            {
                if (value != "undefined")
                {
                    titleText = value;
                }
                else if (value == "undefined")
                {
                    titleText = "";
                }
            }
        }

        /// <summary>
        /// Gets and sets the value of ToolbarSettings property.
        /// </summary>        
        public ToolbarSettings ToolbarSettings
        {
            get { return (ToolbarSettings)this.GetValue(ToolbarSettingsProperty); }
            set { this.SetValue(ToolbarSettingsProperty, value); }
        }

        /// <summary>
        /// Background color changer
        /// </summary>
        public Color BackgroundColor
        {
            // Backed by BackgroundColorProperty declared below, whose change handler sends the
            // colour to the native view as a hex string.
            get { return (Color)GetValue(BackgroundColorProperty); }
            set {  SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// OnPlaceHolderChanged forwards changes to the native view; nothing is sent until the
        /// native object exists.
        /// </summary>
        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that allows to get and set formatted text in the form of plain text in the SfRichTextEditor control.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        /// <seealso cref="SfRichTextEditor"/>
        public string Text
        {
            // Text and HtmlText share OnTextPropertyChanged, so setting either one loads its value
            // into the native view after line breaks are converted.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that allows to get and set formatted text in the form of HTML in the SfRichTextEditor control.
        /// </summary>
        /// <value>
        /// The HTML text.
        /// </value>
        /// <seealso cref="SfRichTextEditor"/>
        public string HtmlText
        {
            get { return (string)GetValue(HtmlTextProperty); }
            set { SetValue(HtmlTextProperty, value); }
        }

        /// <summary>
        /// Gets a value that determines whether to show or hide the toolbar.
        /// </summary>
        public bool ShowToolbar
        {
            // On platforms other than iOS, toggling this changes the toolbar grid's visibility.
            // OnMeasure adds toolbar height only while this is true.
            get { return (bool)GetValue(ShowToolbarProperty); }
            set { SetValue(ShowToolbarProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the set or collection of menu items to be shown in the toolbar. The default value is 'All'.
        /// </summary>
        /// <value>The toolbar options.</value>
        public ToolbarOptions ToolbarOptions
        {
            // A change clears the existing toolbar items and rebuilds them through
            // ToolbarHelper.InitializeParentToolbar.
            get { return (ToolbarOptions)GetValue(ToolbarOptionsProperty); }
            set {SetValue(ToolbarOptionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is to provide the editor with a read mode.
        /// </summary>
        /// <value> <c>true</c> if the editor is not editable; otherwise, <c>false</c>.</value>
        public bool ReadOnly
        {
            // A change also makes the toolbar helper update its button visibility before the
            // native view is switched.
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }
        #endregion

        #region Content

        /// <summary>
        /// Gets or sets the Content View.
        /// </summary>
        /// <value>The content view.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new View Content
        {
            // Reads and writes the base ContentProperty directly. The setter is internal, so code
            // outside the assembly cannot replace the editor grid.
            get
            {
                return (View)base.GetValue(ContentView.ContentProperty);
            }
            internal set
            {
                base.SetValue(ContentView.ContentProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether the control has focus.
        /// </summary>
        public bool IsFocused
        {
            // Returns the isFocused field, which the Focused and Unfocused events raised by this
            // class keep up to date.
            get { return isFocused; }
        }

        #region Bindable Properties

        /// <summary>
        /// Defaults to true. A default value does not run the change handler, so the toolbar starts
        /// visible, as the constructor lays it out.
        /// </summary>
        public static readonly BindableProperty ShowToolbarProperty =
            BindableProperty.Create("ShowToolbar", typeof(bool), typeof(SfRichTextEditor), true,BindingMode.OneWay,propertyChanged: OnShowToolbarPropertyChanged);

        /// <summary>
        /// Two-way mode lets values set on this property reach a bound source as well as the
        /// reverse.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(SfRichTextEditor), null, BindingMode.TwoWay, propertyChanged: OnTextPropertyChanged);

        public static readonly BindableProperty HtmlTextProperty =
           BindableProperty.Create("HtmlText", typeof(string), typeof(SfRichTextEditor), null, BindingMode.TwoWay, propertyChanged: OnTextPropertyChanged);


        /// <summary>
        /// Defaults to All. The handler also rebuilds the toolbar when it has no items, even if the
        /// value has not changed.
        /// </summary>
        public static readonly BindableProperty ToolbarOptionsProperty =
            BindableProperty.Create("ToolbarOptions", typeof(ToolbarOptions), typeof(SfRichTextEditor), ToolbarOptions.All, BindingMode.OneWay, propertyChanged: OnToolbarOptionsChanged);

        /// <summary>
        /// The constructor assigns a new instance, which runs OnToolbarSettingsChanged once during
        /// construction.
        /// </summary>
        public static readonly BindableProperty ToolbarSettingsProperty =
            BindableProperty.Create("ToolbarSettings", typeof(ToolbarSettings), typeof(SfRichTextEditor), null, BindingMode.OneWay, propertyChanged: OnToolbarSettingsChanged);

        public static readonly BindableProperty PlaceHolderProperty =
            BindableProperty.Create("PlaceHolder", typeof(string), typeof(SfRichTextEditor), null, BindingMode.OneWay, propertyChanged: OnPlaceHolderChanged);

        public static readonly BindableProperty ReadOnlyProperty =
            BindableProperty.Create("ReadOnly", typeof(bool), typeof(SfRichTextEditor), false, BindingMode.OneWay, propertyChanged: OnReadOnlyPropertyChanged);


        /// <summary>
        /// The default's RGB is white, which GetHexString turns into "#FFFFFF"; the alpha channel
        /// never reaches the native view.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create("BackgroundColor", typeof(Color), typeof(SfRichTextEditor), Color.FromRgba(255,255,255,1), BindingMode.OneWay, propertyChanged: OnBackgroundColorPropertyChanged);

        /// <summary>
        /// Skipped on iOS, where the toolbar grid is not a child of the layout. Children[1] is the
        /// toolbar grid because of the order in which the constructor adds children. The layout is
        /// refreshed only when the visibility actually changes.
        /// </summary>
        private static void OnShowToolbarPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                var richTextEditor = bindable as SfRichTextEditor;
                var wrapperGrid = richTextEditor.rteContainerGrid.Children[1] as Grid;
                var showToolbar = (bool)newValue;
                if (wrapperGrid.IsVisible != showToolbar)
                {
                    wrapperGrid.IsVisible = showToolbar;
                    richTextEditor.UpdateChildrenLayout();
                }
            }
        }

        /// <summary>
        /// Shared by Text and HtmlText. When the new value equals RawString nothing is reloaded.
        /// Otherwise the value is recorded in CurrentString and passed to LoadData.
        /// </summary>
        private static void OnTextPropertyChanged(BindableObject bindable,object oldValue,object newValue)
        {
            var richTextEditor = bindable as SfRichTextEditor;
            if (richTextEditor.RawString != (string)newValue)
            {
                richTextEditor.CurrentString = newValue as string;
                richTextEditor.LoadData(newValue as string);
            }
        }

        /// <summary>
        /// isToolbarItemEmpty forces a rebuild when the toolbar has no items, even if the option
        /// value did not change. When items exist, the parent toolbar is cleared first, and so is
        /// the sub toolbar if it has items, so the rebuild does not add to old items.
        /// InitializeParentToolbar reads ToolbarOptions from the control, which already holds the
        /// new value.
        /// </summary>
        private static void OnToolbarOptionsChanged(BindableObject bindable,object oldValue,object newValue)
        {
            var richTextEditor = bindable as SfRichTextEditor;
            var isToolbarItemEmpty = richTextEditor.Toolbar.ToolbarItems != null & richTextEditor.Toolbar.ToolbarItems.Count == 0;
            var subToolbar = richTextEditor.toolbarContainer.SubToolbar;
            if (newValue != oldValue || isToolbarItemEmpty)
            {
                if (!isToolbarItemEmpty)
                {
                richTextEditor.Toolbar.ClearToolbarItems();
                if (subToolbar.ToolbarItems != null && subToolbar.ToolbarItems.Count > 0)
                    {
                        subToolbar.ClearToolbarItems();
                    }
                }
                richTextEditor.ToolbarHelper.InitializeParentToolbar(richTextEditor.ToolbarOptions, richTextEditor.Toolbar);
            }
        }

        /// <summary>
        /// Sets Parent so the settings point back at this editor. It then copies
        /// ToolbarBackgroundColor to both toolbars and applies TextColor and BackgroundColor to
        /// each button of the parent toolbar.
        /// </summary>
        private static void OnToolbarSettingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var richTextEditor = bindable as SfRichTextEditor;
            richTextEditor.ToolbarSettings = newValue as ToolbarSettings;
            richTextEditor.ToolbarSettings.Parent = richTextEditor;
            richTextEditor.Toolbar.BackgroundColor = richTextEditor.ToolbarSettings.ToolbarBackgroundColor;
            richTextEditor.toolbarContainer.SubToolbar.BackgroundColor= richTextEditor.ToolbarSettings.ToolbarBackgroundColor;
            richTextEditor.SetTextColor(richTextEditor.ToolbarSettings.TextColor);
            richTextEditor.SetBackgroundColor(richTextEditor.ToolbarSettings.BackgroundColor);
        }

        private static void OnPlaceHolderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var richTextEditor = bindable as SfRichTextEditor;
            richTextEditor.SetPlaceHolder(newValue as string);
        }

        /// <summary>
        /// Button visibility is updated first; the native read-only switch is skipped while
        /// NativeObject is null.
        /// </summary>
        private static void OnReadOnlyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var richTextEditor = bindable as SfRichTextEditor;
            richTextEditor.ToolbarHelper.UpdateButtonVisibility();
            richTextEditor.SetReadOnly((bool)newValue);
        }

        /// <summary>
        /// The native formatter takes a string, so the colour is converted to "#RRGGBB"; for
        /// example, RGB 1, 0.5, 0 becomes "#FF7F00".
        /// </summary>
        private static void OnBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var RTEBG = bindable as SfRichTextEditor;
            var tempColor = (Color)newValue;
            string hexColor = RTEBG.GetHexString(tempColor);
            RTEBG.SetBackgroundColorForRTE(hexColor);
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when [text changed].
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Occurs when [hyperlink selected].
        /// </summary>
        public event EventHandler<HyperlinkSelectedEventArgs> HyperlinkSelected;

        internal void OnTextChanged(TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        internal void OnHyperlinkSelected(HyperlinkSelectedEventArgs e)
        {
                HyperlinkSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when [format changed].
        /// </summary>
        public event EventHandler<FormatChangedEventArgs> FormatChanged;

        internal void OnFormatChanged(FormatChangedEventArgs e)
        {
            FormatChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when [focused].
        /// </summary>
        public event EventHandler<EventArgs> Focused;

        /// <summary>
        /// Occurs when [unfocused].
        /// </summary>
        public event EventHandler<EventArgs> Unfocused;

        /// <summary>
        /// Editor_Focused is among the subscribers, so isFocused is already true when handlers
        /// added after construction run.
        /// </summary>
        internal void RaiseFocuseEvent()
        {
			Focused?.Invoke(this, System.EventArgs.Empty);
		}

        /// <summary>
        /// Editor_UnFocused is among the subscribers, so isFocused is already false when handlers
        /// added after construction run.
        /// </summary>
        internal void RaiseUnfocuseEvent()
        {
			Unfocused?.Invoke(this, System.EventArgs.Empty);

		}
        #endregion

        private void Editor_Focused(object sender, EventArgs e)
        {
            this.isFocused = true;
        }

        private void Editor_UnFocused(object sender, EventArgs e)
        {
            this.isFocused = false;
        }

        /// <summary>
        /// Returns the stored HtmlString without querying the native view; it is null until
        /// something assigns it.
        /// </summary>
        public string GetHtmlString()
        {
            return HtmlString;
        }

        /// <summary>
        /// Returns the stored SelectedText as last assigned, or null if it has never been set.
        /// </summary>
        public string GetSelectedText()
        {
            return SelectedText;
        }

        /// <summary>
        /// Returns the stored RawString as last assigned, or null if it has never been set.
        /// </summary>
        public string GetRawString()
        {
            return RawString;
        }

        /// <summary>
        /// Like each forwarding method below, this resolves IFormatter from DependencyService on
        /// every call. It does nothing while the native view has not been created, and nothing here
        /// sends the value again later.
        /// </summary>
        internal void SetBackgroundColorForRTE(string color){
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().BackgroundColor(SFRTEView.NativeObject, color);
            }
        }

        internal void SetPlaceHolder(string data)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().PlaceHolder(SFRTEView.NativeObject, data);
            }
        }

        /// <summary>
        /// FormatInputValue converts line breaks into HTML breaks before the text is handed to the
        /// native view.
        /// </summary>
        internal void LoadData(string data)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().LoadData(SFRTEView.NativeObject, FormatInputValue(data));
            }
        }

        /// <summary>
        /// OnPropertyChanged calls this with true only when the effective flow direction is
        /// right-to-left, and with false otherwise.
        /// </summary>
        internal void EnableRTL(bool data)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().EnableRTL(SFRTEView.NativeObject, data);
            }
        }

        internal void SetReadOnly(bool data)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ReadOnly(SFRTEView.NativeObject, data);
            }
        }

        /// <summary>
        /// Allows to make the RichtextEditor selected region to bold.
        /// </summary>
        public void ToggleBold()
        {
            // Acts on the current selection in the native view; when there is no native object the
            // request is ignored and nothing is reported.
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ToggleBold(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to make RichtextEditor selected region to underline.
        /// </summary>
        public void ToggleUnderline()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ToggleUnderline(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to make RichtextEditor selected region to italic.
        /// </summary>
        public void ToggleItalic()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ToggleItalic(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to make RichtextEditor selected region to numberedlist.
        /// </summary>
        public void ToggleNumberedList()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ToggleNumberedList(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to make RichtextEditor selected region to bulletedlist.
        /// </summary>
        public void ToggleBulletList()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ToggleBulletList(SFRTEView.NativeObject);
            }
        }
        /// <summary>
        /// Allows to set the paragraph format of RichtextEditor selected region.
        /// </summary>
        public void SetParagraphFormat(string heading)
        {
            if (SFRTEView.NativeObject != null)
            {
                // The heading string is passed on unchanged; this method does not check it.
                DependencyService.Get<IFormatter>().SetParagraphFormat(SFRTEView.NativeObject, heading);
            }
        }

        /// <summary>
        /// Allows to clear RichtextEditor selected region format
        /// </summary>
        public void ClearFormat()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().ClearFormat(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to set the font size of font of RichtextEditor selected region.
        /// </summary>
        public void SetFontSize(string fontSize)
        {
            if (SFRTEView.NativeObject != null)
            {
                // The font size is passed on as a string and is not parsed or range-checked here.
                DependencyService.Get<IFormatter>().SetFontSize(SFRTEView.NativeObject, fontSize);
            }
        }

        /// <summary>
        /// Set the font color on RichtextEditor selected region
        /// </summary>
        public void SetFontColor(string fontColor)
        {
            if (SFRTEView.NativeObject != null)
            {
                // The colour string is passed on unchanged; GetHexString can produce the "#RRGGBB"
                // form from a Color.
                DependencyService.Get<IFormatter>().SetFontColor(SFRTEView.NativeObject, fontColor);
            }
        }

        /// <summary>
        /// Set the highlight color on RichtextEditor selected region
        /// </summary>
        public void SetHighlightColor(string color)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().HighlightColor(SFRTEView.NativeObject, color);
            }
        }

        /// <summary>
        /// Allow to align the selected text from left.
        /// </summary>       
        public void AlignLeft()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().AlignLeft(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allow to align the selected text from center.
        /// </summary>        
        public void AlignCenter()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().AlignCenter(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allow to align the selected text from right.
        /// </summary>       
        public void AlignRight()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().AlignRight(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allow to align the selected text from full.
        /// </summary>       
        public void AlignFull()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().AlignFull(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Increase the indentation on selected text.
        /// </summary>
        public void IncreaseIndent()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().IncreaseIndent(SFRTEView.NativeObject);
            }
        }
        /// <summary>
        /// Decrease the indentation on selected text.
        /// </summary>
        public void DecreaseIndent()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().DecreaseIndent(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Set the focus on the control.
        /// </summary>
        public void Focus()
        {
            // The Forms view is asked for focus first and the native editor second, so the Forms
            // view is still asked even when the native call is skipped.
            this.SFRTEView.Focus();
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().Focus(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Remove the focus from the control.
        /// </summary>
        public void Unfocus()
        {
            // The Forms view is unfocused first and the native editor second; the native call is
            // skipped while NativeObject is null.
            this.SFRTEView.Unfocus();
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().Unfocus(SFRTEView.NativeObject);
            }
        }
        /// <summary>
        /// Reverts the last performed action.
        /// </summary>
        public void Undo()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().Undo(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Reapplies the last undone action.
        /// </summary>
        public void Redo()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().Redo(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Allows to insert hyperlink on RichtextEditor at selected region
        /// </summary>
        internal void InsertHyperlink(string url,string text)
        {
            if (SFRTEView.NativeObject != null)
            {
                // The url and text are passed to the native view unchanged; EditHyperlink uses the
                // same arguments for an existing link.
                DependencyService.Get<IFormatter>().InsertHyperlink(SFRTEView.NativeObject,url,text);
            }
        }

        /// <summary>
        /// Allows to edit hyperlink on RichtextEditor on selected region.
        /// </summary>
        public void EditHyperlink(string url,string text)
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().EditHyperlink(SFRTEView.NativeObject,url,text);
            }
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        internal void PreserveRange()
        {
            if (SFRTEView.NativeObject != null)
            {
                // Asks the native formatter to keep the current selection range; nothing is
                // returned.
                DependencyService.Get<IFormatter>().PreserveRange(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Remove the hyperlink.
        /// </summary>
        public void RemoveHyperlink()
        {
            if (SFRTEView.NativeObject != null)
            {
                DependencyService.Get<IFormatter>().RemoveHyperlink(SFRTEView.NativeObject);
            }
        }

        /// <summary>
        /// Gets the size request when overridden, allows fine control over the calculated value that will be passed to <see cref="SetLayout"/>
        /// </summary>
        /// <param name="widthConstraint">A double representing the recommended maximum width of the object. May be an "infinite"-like value if unconstrained.</param>
        /// <param name="heightConstraint">A double representing the recommended maximum height of the object. May be an "infinite"-like value if unconstrained.</param>
        /// <returns>Returns the recommended <see cref="Xamarin.Forms.Size"/> of the view. When <see cref="SetLayout"/> is run, the <see cref="Rectangle"/> passed may not be same as the <c>Size</c> returned from <c>GetSizeRequest</c>.</returns>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Both hidden controls are measured without constraints, so their natural sizes do not
            // depend on the space offered.
            Size tempText = dummyLabel.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            Size tempFont = dummyButton.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            Size tempToolbar = new Size();

            // On iOS the toolbar grid is not in the layout, so tempToolbar stays zero-sized and
            // fixed numbers are used instead.
            if (Device.RuntimePlatform != Device.iOS)
            {
                tempToolbar = toolbarContainer.ToolbarGrid.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            }

            double widthRequest;
            // Under a finite width constraint the request is a small minimum: three icon widths,
            // or 156 on iOS. For example, 3 × 32 = 96 when the icon button measures 32 wide. When
            // the width is unconstrained, the request is the full toolbar width, which
            // MeasureToolBar estimates on iOS.
            if (widthConstraint != double.PositiveInfinity)
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    widthRequest = 3 * tempFont.Width;
                }
                else
                {
                    widthRequest = 156;
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    widthRequest = tempToolbar.Width;
                }
                else
                {
                    widthRequest = MeasureToolBar();
                }
            }

            // Height is the three-line label height plus 48; a label 45 high gives 93. With the
            // toolbar shown, a 50-high toolbar on other platforms makes it 143, while on iOS 56 is
            // added instead, giving 149.
            double heightRequest = tempText.Height + 48;

            if (ShowToolbar)
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    heightRequest += tempToolbar.Height;
                }
                else
                {
                    heightRequest += 56;
                }
            }

            return new SizeRequest(new Size(widthRequest, heightRequest));
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // When the flow direction changes, the toolbar is rebuilt from ToolbarOptions and the sub
            // toolbar is emptied. The native view is then told whether right-to-left is in effect.
            // Nothing happens while the toolbar has no items yet.
            if(propertyName == FlowDirectionProperty.PropertyName)
            {
                this.EffectiveFlowDirection = (this as IVisualElementController).EffectiveFlowDirection;
                if (this.Toolbar.ToolbarItems.Count > 0)
                {
                    this.Toolbar.ToolbarItems.Clear();
                    ToolbarHelper.InitializeParentToolbar(this.ToolbarOptions, this.Toolbar);
                    this.toolbarContainer.SubToolbar.ToolbarItems.Clear();

                    if (this.EffectiveFlowDirection == Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                    {
                        this.EnableRTL(true);
                    }
                    else
                    {
                        this.EnableRTL(false);
                    }
                }
            }
        }

        #region Internal Methods

        /// <summary>
        /// Estimates the toolbar width on iOS from the parent toolbar items: 4 per item, plus 100
        /// for an item named "fontstyle" or 48 for any other. Three items with one "fontstyle" give
        /// 3×4 + 100 + 48 + 48 = 208, and an empty toolbar gives 0.
        /// </summary>
        private double MeasureToolBar()
        {
            SfToolbarItemCollection items = this.Toolbar.ToolbarItems;
            double rteWidth = 0.0;

            foreach (var itemsObj in items)
            {
                rteWidth += 4;
                if (itemsObj.Name == "fontstyle")
                {
                    rteWidth += 100;
                }
                else
                {
                    rteWidth += 48;
                }
            }
            return rteWidth;
        }

        internal SfToolbarContainer GetToolbarContainer()
        {
            return this.toolbarContainer;
        }

        /// <summary>
        /// Only buttons of the parent toolbar are recoloured; sub toolbar buttons are left as they
        /// are, and buttons that already match are not reassigned.
        /// </summary>
        internal void SetTextColor(Color color)
        {
            foreach (var item in Toolbar.ToolbarItems)
            {
                if (item.Button.TextColor!=color)
                {
                    item.Button.TextColor = color;
                }
            }
        }

        /// <summary>
        /// As with SetTextColor, only buttons of the parent toolbar are changed, and only when
        /// their background differs from the new colour.
        /// </summary>
        internal void SetBackgroundColor(Color color)
        {
            foreach (var item in Toolbar.ToolbarItems)
            {
                if (item.Button.BackgroundColor!= color)
                {
                    item.Button.BackgroundColor = color;
                }
            }
        }

        /// <summary>
        /// Each channel is scaled from 0–1 to 0–255, truncated by the int cast and written as two
        /// upper-case hex digits. Alpha is dropped, so a half-transparent red still gives
        /// "#FF0000".
        /// </summary>
        internal string GetHexString(Color color)
        {
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            var hex = string.Format("#{0:X2}{1:X2}{2:X2}", red, green, blue);

            return hex;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Null or empty input is returned as is. Otherwise every line break form becomes an HTML
        /// &lt;br&gt;, and the result is wrapped in one &lt;p&gt; element only when something was
        /// replaced, so "a\r\nb" becomes "&lt;p&gt;a&lt;br&gt;b&lt;/p&gt;" while "abc" comes back
        /// unchanged.
        /// </summary>
        internal string FormatInputValue(string input) {
            if(!string.IsNullOrEmpty(input)) {
			bool actorReplaced = false;
			// Two-character pairs are handled before single characters: "\n\r" becomes two breaks
			// and "\r\n" one, so "a\n\rb" gives "a<br><br>b". If the single \n and \r replacements
			// ran first, "\r\n" would turn into two breaks.
			if(input.Contains("\n\r")) {
				input = input.Replace("\n\r", "<br><br>");
				actorReplaced = true;
			}
			if(input.Contains("\r\n")) {
				input = input.Replace("\r\n", "<br>");
				actorReplaced = true;
			}
			// These match a literal backslash followed by n or r, as found in escaped text, rather
			// than the control characters themselves.
			if(input.Contains("\\n")) {
				input = input.Replace("\\n", "<br>");
				actorReplaced = true;
			}
			if(input.Contains("\\r")) {
				input = input.Replace("\\r", "<br>");
				actorReplaced = true;
			}
			if(input.Contains("\n")) {
				input = input.Replace("\n", "<br>");
				actorReplaced = true;
			}
			if(input.Contains("\r")) {
				input = input.Replace("\r", "<br>");
				actorReplaced = true;
			}
			// The flag leaves text with no line breaks without the added paragraph wrapper.
			if (actorReplaced)
            {
				input = "<p>" + input + "</p>";
				
            }
			
		}
		return input;
	}
	#endregion
    }
}
