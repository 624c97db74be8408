/*
 * Builds the editor's hosting view and its toolbar out of Xamarin.Forms controls.
 * SfRichTextEditorView carries the editor's size request and a page name chosen by platform, and
 * holds one string callback that InvokeAction forwards data to. SfToolbarItem and its subclasses
 * wrap a button, a bordered button, a combo box or a picker. Adding them to an
 * SfToolbarItemCollection fires SfToolbar.OnItemsChanged, which places the matching control in the
 * FlexLayout, puts a grey separator between groups and reverses the order for right-to-left
 * editors. SfToolbarContainer stacks a main toolbar and a hidden sub-toolbar, each in a horizontal
 * ScrollView, inside one grid between two thin separator lines.
 */
using System;
using System.ComponentModel;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.IO;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;

namespace Syncfusion.XForms.RichTextEditor
{
    using SfComboBox = Syncfusion.XForms.ComboBox.SfComboBox;
    using SfPicker = Syncfusion.SfPicker.XForms.SfPicker;

    /// <summary>
    /// Its size request and owning editor come from the SfRichTextEditor passed to the constructor.
    /// </summary>
    public class SfRichTextEditorView : View
    {
        #region Action

        /// <summary>
        /// Holds only one callback; each RegisterAction call replaces the previous one.
        /// </summary>
        Action<string> action;

        #endregion
        #region Constructor

        public SfRichTextEditorView(SfRichTextEditor parent)
        {
            // The size requests are copied once here, and this class does not pass on later
            // changes to the parent's requests.
            this.WidthRequest = parent.WidthRequest;
            this.HeightRequest = parent.HeightRequest;

            this.SfRichTextEditor = parent;
        }

        #endregion

        #region Properties



        /// <summary>
        /// Untyped slot for a platform object; nothing in this class reads it.
        /// </summary>
        internal object NativeObject { get; set; }

        internal SfRichTextEditor SfRichTextEditor { get; set; }

        #endregion
        #region Fields
        internal string Uri
        {
            get
            {
                // Android gets a dotted, namespace-qualified resource name, while every other
                // platform gets the bare file name.
                if (Device.RuntimePlatform == "Android")
                {
                    return "Syncfusion.XForms.Android.RichTextEditor.Resources.richtexteditor.html";
                }
                return "richtexteditor.html";
            }
        }

        /// <summary>
        /// Starts at 1, so values scaled by it stay unchanged until something assigns a real
        /// density.
        /// </summary>
        internal  double displayDensity = 1;

        #endregion

        #region Method

        internal void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        /// <summary>
        /// After this, InvokeAction does nothing until RegisterAction is called again.
        /// </summary>
        internal void Cleanup()
        {
            action = null;
        }

        internal void InvokeAction(string data)
        {
            // A missing callback or null data is dropped silently, so calling before registration
            // is harmless; an empty string still reaches the callback.
            if (action == null || data == null)
                return;

            action(data);
        }

        #endregion

    }
    /// <summary>
    /// Turns items added to its ToolbarItems collection into child controls, and reacts only to Add
    /// and Reset notifications.
    /// </summary>
    internal class SfToolbar : FlexLayout
        
    {
        #region BindableProperty


        public static readonly Xamarin.Forms.BindableProperty ToolbarItemsProperty =
    Xamarin.Forms.BindableProperty.Create("ToolbarItems", typeof(SfToolbarItemCollection), typeof(SfToolbar), null, Xamarin.Forms.BindingMode.TwoWay);

        public static readonly Xamarin.Forms.BindableProperty SpacingProperty =
  Xamarin.Forms.BindableProperty.Create("Spacing", typeof(int), typeof(SfToolbar), 15, Xamarin.Forms.BindingMode.TwoWay);

        #endregion
        #region Constructor

        /// <summary>
        /// Parent must be an SfRichTextEditor, because OnItemsChanged casts it to read the flow
        /// direction for every added item.
        /// </summary>
        public SfToolbar(Xamarin.Forms.View Parent)
        {
            ToolbarItems = new SfToolbarItemCollection();
            // Only items added to this subscribed collection after construction become children.
            ToolbarItems.CollectionChanged += OnItemsChanged;
            this.toolbarParent = Parent;
            VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            AlignContent = FlexAlignContent.Start;
            Padding = new Thickness(4,4,4,4);
            
        }

        #endregion
        #region Fields

        Xamarin.Forms.View toolbarParent;
        /// <summary>
        /// Group of the last placed item; empty means nothing has been placed yet, so the first
        /// item never gets a separator in front of it.
        /// </summary>
        private string prevGroupName
        {
            get; set;
        } = string.Empty;
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the ToolbarItems of SfToolbar
        /// </summary>
        /// <value>Current ToolbarItems</value>
        public SfToolbarItemCollection ToolbarItems
        {
            get { return (SfToolbarItemCollection)base.GetValue(ToolbarItemsProperty); }
            set { base.SetValue(ToolbarItemsProperty, value); }
        }
        public int Spacing
        {
            get { return (int)base.GetValue(SpacingProperty); }
            set { base.SetValue(SpacingProperty, value); }
        }

        internal string parentItem;

        #endregion

        #region methods

        /// <summary>
        /// Returns the toolbar to its freshly built state: ClearValue drops the old collection, and
        /// the children and group memory are emptied. A new collection is then subscribed, so later
        /// additions build children again.
        /// </summary>
        internal void ClearToolbarItems()
        {
            this.ClearValue(ToolbarItemsProperty);
            this.Children.Clear();
            prevGroupName = string.Empty;
            ToolbarItems = new SfToolbarItemCollection();
            ToolbarItems.CollectionChanged += OnItemsChanged;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Ignores the given constraints and measures with infinite width and height, so the
            // toolbar reports its full natural size instead of shrinking to fit; the horizontal
            // ScrollView that SfToolbarContainer wraps around it handles the overflow.
            return base.OnMeasure(double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// For each added item it may place a separator, then places the item's control by item
        /// type, then records the item's group. Remove, Replace and Move notifications change
        /// nothing, so their children stay until a Reset or ClearToolbarItems.
        /// </summary>
        void OnItemsChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // On iOS and macOS this handler builds no children at all.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.macOS)
                return;

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (SfToolbarItem arg in e.NewItems)
                {
                    // A separator goes in only when the group changes from a non-empty previous
                    // group, and never before the button with that particular text. Example: items
                    // grouped "A", "A", "B" get one separator, just before the third.
                    if (!string.IsNullOrEmpty(prevGroupName) && prevGroupName != arg.GroupName && arg.Button.Text != "\ue701")
                    {
                        var separator = new Label { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 4, 0, 4) ,  WidthRequest = 0.75,HorizontalOptions = LayoutOptions.Center};
                        // In right-to-left mode each control is inserted at index 0, which
                        // reverses the whole row. Example: A (group g1) then B (group g2) gives
                        // [A], then [sep, A], then [B, sep, A].
                        if ((toolbarParent as SfRichTextEditor).EffectiveFlowDirection != Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                            this.Children.Add(separator);
                        else
                            this.Children.Insert(0, separator);
                    }

                    // The item type picks the control: the picker for PickerExt and the bordered
                    // button for SfButtonItemExt. SfComboBoxExt gets its combo box only on UWP,
                    // and on other platforms it falls through to the plain button like any other
                    // item.
                    if (arg is PickerExt && arg is PickerExt)
                    {
                        SfPicker picker = (arg as PickerExt).Picker;
                        if ((toolbarParent as SfRichTextEditor).EffectiveFlowDirection != Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                            this.Children.Add(picker);
                        else
                            this.Children.Insert(0, picker);
                    }
                    else if (arg is SfButtonItemExt && arg is SfButtonItemExt)
                    {
                        Syncfusion.XForms.Border.SfBorder sfButton = (arg as SfButtonItemExt).Border;
                        if ((toolbarParent as SfRichTextEditor).EffectiveFlowDirection != Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                            this.Children.Add(sfButton);
                        else
                            this.Children.Insert(0, sfButton);
                    }
                   else if (Device.RuntimePlatform == Device.UWP && arg is SfComboBoxExt && arg is SfComboBoxExt)
                    {
                        SfComboBox sfComboBox = (arg as SfComboBoxExt).ComboBox;
                        if ((toolbarParent as SfRichTextEditor).EffectiveFlowDirection != Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                            this.Children.Add(sfComboBox);
                        else
                            this.Children.Insert(0, sfComboBox);
                    }

                    else
                    {
                        if ((toolbarParent as SfRichTextEditor).EffectiveFlowDirection != Xamarin.Forms.EffectiveFlowDirection.RightToLeft)
                            this.Children.Add(arg.Button);
                        else
                            this.Children.Insert(0, arg.Button);
                    }

                    // Recorded after placement so the next item is compared with this one; a null
                    // group name acts like empty and suppresses the next separator.
                    prevGroupName = arg.GroupName;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // A Reset, as raised by clearing the collection, empties the children and the
                // group memory, so the next item starts without a separator.
                this.Children.Clear();
                prevGroupName = string.Empty;
            }
        }
        #endregion

    }

    /// <summary>
    /// Lays out the toolbar area as one grid: a thin separator row, a content row holding both the
    /// main toolbar scroll and the sub-toolbar grid, and another thin separator row.
    /// </summary>
    internal class SfToolbarContainer : Element
    {
        #region Fields                

        internal Grid toolbarGrid;

        internal Grid subToolbarGrid;        

        internal SfToolbar parentToolbar;

        ScrollView toolbarScroll;

        internal SfToolbar subToolbar;

        internal ScrollView subToolbarScroll;

        internal StackLayout closeButtonStack;

        /// <summary>
        /// Spacing given to the sub-toolbar, overriding SfToolbar's default of 15.
        /// </summary>
        private const int DefaultSpacing = 16;

        readonly Color GRAY_COLOR = Color.FromHex("#FAFAFA");

        #endregion

        #region Constructor

        internal SfToolbarContainer(SfToolbar parentToolbar, SfRichTextEditor richTextEditor)
        {
            ToolbarGrid = new Grid();
            // Rows 0 and 2 are one unit high and hold the separator lines; row 1 sizes to its
            // content.
            ToolbarGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            ToolbarGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            toolbarGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            ToolbarGrid.ColumnSpacing = 12;
            ToolbarGrid.RowSpacing = 0;
            ToolbarGrid.VerticalOptions = LayoutOptions.Center;

            this.parentToolbar = parentToolbar;

            this.toolbarScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            };

            // The toolbar, the sub-toolbar, its scroll and its grid share this light grey, so the
            // stacked layers read as one surface.
            parentToolbar.BackgroundColor = GRAY_COLOR;

            toolbarScroll.Content = this.parentToolbar;
            
            Grid.SetRow(toolbarScroll, 1);

            SubToolbarGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            // On UWP the sub-toolbar grid fills the row vertically instead of centring.
            if (Device.RuntimePlatform == Device.UWP)
            {
                SubToolbarGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            SubToolbarGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Column 0 takes the remaining width for the sub-toolbar scroll; column 1 sizes to its
            // content and gets no child in this code.
            SubToolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            SubToolbarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            SubToolbarGrid.ColumnSpacing = 2;
            
             SubToolbarGrid.BackgroundColor = GRAY_COLOR;

            subToolbarScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };

            // The sub-toolbar is a second SfToolbar tied to the editor, so its items get the same
            // group separators and right-to-left ordering.
            SubToolbar = new SfToolbar(richTextEditor)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = DefaultSpacing
            };

            subToolbarScroll.HorizontalOptions = LayoutOptions.FillAndExpand;
            
            subToolbarScroll.Content = SubToolbar;
            subToolbarScroll.BackgroundColor = GRAY_COLOR;
            SubToolbar.BackgroundColor = GRAY_COLOR;
            // The sub-toolbar grid shares row 1 with the main toolbar scroll.
            Grid.SetRow(SubToolbarGrid, 1);
            Grid.SetColumn(subToolbarScroll, 0);

            SubToolbarGrid.Children.Add(subToolbarScroll);
            // Starts hidden; HideSubToolbar restores this state, and nothing in this class shows
            // it.
            SubToolbarGrid.IsVisible = false;

            Label firstSeparatorLine = new Label();
            // Black at 0.12 alpha, so the line shows as faint grey over any background.
            firstSeparatorLine.BackgroundColor = Color.FromRgba(0, 0, 0, 0.12);
            Label lineSeparator = firstSeparatorLine;
            Grid.SetRow(lineSeparator, 0);

            Label secondSeparatorLine = new Label();
            secondSeparatorLine.BackgroundColor = Color.FromRgba(0, 0, 0, 0.12);
            Label subToolbarSeparatorLine = secondSeparatorLine;
            Grid.SetRow(subToolbarSeparatorLine, 2);

            // Order matters: the sub-toolbar grid is added last, so when visible it is drawn over
            // the main toolbar scroll in their shared row.
            this.ToolbarGrid.Children.Add(lineSeparator);
            this.ToolbarGrid.Children.Add(toolbarScroll);
            this.toolbarGrid.Children.Add(subToolbarSeparatorLine);
            this.ToolbarGrid.Children.Add(SubToolbarGrid);

        }

        internal void HideSubToolbar()
        {
            SubToolbarGrid.IsVisible = false;
        }

        #endregion

        #region Properties


        internal Grid ToolbarGrid
        {
            get { return toolbarGrid; }
            set { toolbarGrid = value; }
        }

        internal Grid SubToolbarGrid
        {
            get { return subToolbarGrid; }
            set { subToolbarGrid = value; }
        }

        internal SfToolbar SubToolbar
        {
            get { return subToolbar; }
            set { subToolbar = value; }
        }
        #endregion


    }


    /// <summary>
    /// Toolbar entry whose bindable Text, Height, Width and BackgroundColor are forwarded to a
    /// wrapped SfCustomButton, and whose Clicked event fires when that button is clicked.
    /// </summary>
    internal class SfToolbarItem : Element
    {
        #region BindableProperty

        public static readonly Xamarin.Forms.BindableProperty TextProperty =
   Xamarin.Forms.BindableProperty.Create("Text", typeof(string), typeof(SfToolbarItem), null, Xamarin.Forms.BindingMode.TwoWay, null, OnTextChanged);

        /// <summary>
        /// The default of 20 is only stored: the change callback runs on changes alone, so the
        /// button gets no height from this until a different value is set.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty HeightProperty =
      Xamarin.Forms.BindableProperty.Create("Height", typeof(int), typeof(SfToolbarItem), 20, Xamarin.Forms.BindingMode.TwoWay, null, OnHeightChanged);

        public static readonly Xamarin.Forms.BindableProperty WidthProperty =
      Xamarin.Forms.BindableProperty.Create("Width", typeof(int), typeof(SfToolbarItem), 20, Xamarin.Forms.BindingMode.TwoWay, null, OnWidthChanged);

        public static readonly Xamarin.Forms.BindableProperty BackgroundColorProperty =
      Xamarin.Forms.BindableProperty.Create("BackgroundColor", typeof(Color), typeof(SfToolbarItem), Color.White, Xamarin.Forms.BindingMode.TwoWay, null, OnBackgroundColorChanged);

        #endregion
        #region Fields

        SfCustomButton button;

        private SfToolbarItemCollection itemCollection;


        internal string groupName;
        #endregion

        #region Constructor

        public SfToolbarItem(SfRichTextEditor editor)
        {
            // Created first, because the property callbacks dereference Button and would fail on
            // null.
            this.Button = new SfCustomButton(editor)
            {
                CornerRadius = 2,
            };

            // Re-raises the button click as this item's Clicked event, with the item as sender.
            this.Button.Clicked += (sender, args) =>
            {
                this.RaiseEvent();
            };

            this.Button.Padding = new Thickness(10, 0, 10, 0);
            this.Button.VerticalOptions = LayoutOptions.Center;
            this.Button.HorizontalOptions = LayoutOptions.Center;
            this.Button.Margin = new Thickness(3, 0);

        }

        #endregion
        #region events

        internal event EventHandler<EventArgs> Clicked;
        #endregion
        #region properties

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        internal string Name { get; set; }

        internal string ParentGroup { get; set; }

        /// <summary>
        /// Gets or sets the height of SfToolbarItem
        /// </summary>
        /// <value>Current Height</value>
        public int Height
        {
            get { return (int)base.GetValue(HeightProperty); }
            set { base.SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of SfToolbarItem
        /// </summary>
        /// <value>Current Width</value>
        public int Width
        {
            get { return (int)base.GetValue(WidthProperty); }
            set { base.SetValue(WidthProperty, value); }
        }


        /// <summary>
        /// Created on first read, so the getter never returns null, even after null has been
        /// assigned.
        /// </summary>
        public SfToolbarItemCollection SubToolbarItems
        {
            get { return itemCollection = itemCollection ?? new SfToolbarItemCollection(); }
            set { itemCollection = value; }
        }
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// The callbacks read this when they run, so once a subclass replaces the button, later
        /// property changes go to the new button.
        /// </summary>
        internal SfCustomButton Button
        {
            get { return button; }
            set { button = value; }
        }

        internal string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        #endregion
        #region methods

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SfToolbarItem).Button.Text = newValue as string;
        }
        static void OnHeightChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SfToolbarItem).Button.HeightRequest = Convert.ToInt16(newValue);
        }
        static void OnWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SfToolbarItem).Button.WidthRequest = Convert.ToInt16(newValue);
        } 
        static void OnBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SfToolbarItem).Button.BackgroundColor = (Color)newValue;
        }

        internal void RaiseEvent()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
        #endregion

    }
    /// <summary>
    /// Button that only records the editor it belongs to.
    /// </summary>
    internal class SfCustomButton : SfButton
    {
        #region properties

        internal SfRichTextEditor Editor { get; set; }

        #endregion
        #region Constructor

        internal SfCustomButton(SfRichTextEditor editor)
        {
            Editor = editor;
        }

        #endregion
    }

    /// <summary>
    /// Toolbar item shown as a round button inside an SfBorder; SfToolbar adds the border, not the
    /// button, to its children.
    /// </summary>
    internal class SfButtonItemExt : SfToolbarItem
    {
        #region Constructor
        internal SfButtonItemExt(SfRichTextEditor editor) :
        base(editor)
        {
            // Replaces the button made by the base constructor, whose click hook stays on the
            // discarded button, so a new hook is attached below.
            Button = new SfCustomButton(editor)
            {
                BorderWidth = 1,
                TextColor = Color.FromHex("#DE333333")
            };
            Button.PropertyChanged += Button_PropertyChanged;
            
            SfBorder SfToolbarBorder = new SfBorder()
            {
                Content = Button,
                BorderWidth = 2,
                BorderColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,

            };
            Border = SfToolbarBorder;
            Border.PropertyChanged += Border_PropertyChanged;
           Border.Padding = new Thickness(2);
            this.Button.Clicked += (sender, args) =>
            {
                this.RaiseEvent();
            };
        }


        #endregion

        internal SfBorder border;

        internal SfBorder Border
        {
            get { return border; }
            set { border = value; }
        }
        /// <summary>
        /// Once layout sets a height, the border becomes 4 narrower than tall, with a radius of
        /// half its height: height 40 gives width 36 and radius 20.
        /// </summary>
        private void Border_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Height")
            {

                (sender as SfBorder).WidthRequest = ((sender as SfBorder).Height) - 4;
                (sender as SfBorder).CornerRadius = (sender as SfBorder).Height / 2;
            }
        }
        /// <summary>
        /// Makes the button as wide as it is tall, with a radius of half its height, so it turns
        /// circular: height 32 gives width 32 and radius 16.
        /// </summary>
        private void Button_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Height")
            {

                (sender as SfButton).WidthRequest = (sender as SfButton).Height;
                (sender as SfButton).CornerRadius = (sender as SfButton).Height / 2;
            }
        }
    }
    /// <summary>
    /// Carries an SfComboBox, which SfToolbar places only on UWP; elsewhere the item's plain button
    /// is shown instead.
    /// </summary>
    internal class SfComboBoxExt : SfToolbarItem
    {

        internal SfComboBox comboBox;
        internal SfComboBoxExt(SfRichTextEditor editor) :
        base(editor)
        {
            ComboBox = new SfComboBox
            {
                Margin = new Thickness(5,0,5,0),

            };

        }

        internal SfComboBox ComboBox
        {
            get { return comboBox; }
            set { comboBox = value; }
        }
    }


    /// <summary>
    /// Carries an SfPicker, which SfToolbar adds to its children in place of the item's button.
    /// </summary>
    internal class PickerExt : SfToolbarItem
    {

        #region Fields
        internal SfPicker picker;
        private const int pickerHeight = 56;
        #endregion
        #region Constructor

        internal PickerExt(SfRichTextEditor editor) :
            base(editor)
        {
            Picker = new SfPicker();

        }


        #endregion

        #region Properties

        internal SfPicker Picker
        {
            get { return picker; }
            set { picker = value; }
        }
        #endregion
    }
    /// <summary>
    /// Its CollectionChanged notifications drive SfToolbar.OnItemsChanged.
    /// </summary>
    internal class SfToolbarItemCollection : System.Collections.ObjectModel.ObservableCollection<SfToolbarItem>
    {
        public SfToolbarItemCollection()
            : base()
        {
        }
    }
}
