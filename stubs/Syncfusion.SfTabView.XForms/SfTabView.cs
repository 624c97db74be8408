// Stand-in for Syncfusion SfTabView (Syncfusion.SfTabView.XForms): tabs held in Items, the shown one
// in SelectedIndex (two-way). Any change of SelectedIndex, as a tap on a tab header makes, raises
// SelectionChanged with the tab's index and title. Tabs and their header and content views take the
// tab view's binding context unless they have their own. Nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum OverflowMode
    {
        Scroll
    }

    public enum TabHeaderPosition
    {
        Top
    }

    public enum SelectionIndicatorPosition
    {
        Top,
        Bottom
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public string Name { get; internal set; }
    }

    public class OverflowButtonSettings
    {
        public Color TitleFontColor { get; set; }
    }

    public class SelectionIndicatorSettings
    {
        public SelectionIndicatorPosition Position { get; set; }
        public double StrokeThickness { get; set; }
        public Color Color { get; set; }
    }

    public class TabItemCollection : ObservableCollection<SfTabItem>
    {
        // One by one, so the tab view hears which tabs left.
        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveAt(Count - 1);
            }
        }
    }

    public class SfTabItem : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create(nameof(HeaderContent), typeof(View), typeof(SfTabItem), null,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Adopt((View)o, (View)n));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null,
            propertyChanged: (b, o, n) => ((SfTabItem)b).Adopt((View)o, (View)n));
        public static readonly BindableProperty SelectionColorProperty = BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public View HeaderContent { get => (View)GetValue(HeaderContentProperty); set => SetValue(HeaderContentProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var view in new[] { HeaderContent, Content }.Where(v => v != null))
            {
                SetInheritedBindingContext(view, BindingContext);
            }
        }

        void Adopt(View oldView, View newView)
        {
            if (oldView != null && oldView.Parent == this)
            {
                oldView.Parent = null;
            }
            if (newView != null)
            {
                newView.Parent = this;
            }
        }
    }

    public class SfTabView : View
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(TabItemCollection), typeof(SfTabView), null,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnItemsChanged((TabItemCollection)o, (TabItemCollection)n),
            defaultValueCreator: b => ((SfTabView)b).Watch(new TabItemCollection()));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)n));
        public static readonly BindableProperty VisibleHeaderCountProperty = Create(nameof(VisibleHeaderCount), typeof(int), 0);
        public static readonly BindableProperty EnableSwipingProperty = Create(nameof(EnableSwiping), typeof(bool), true);
        public static readonly BindableProperty OverflowModeProperty = Create(nameof(OverflowMode), typeof(OverflowMode), OverflowMode.Scroll);
        public static readonly BindableProperty TabHeaderBackgroundColorProperty = Create(nameof(TabHeaderBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TabHeaderPositionProperty = Create(nameof(TabHeaderPosition), typeof(TabHeaderPosition), TabHeaderPosition.Top);
        public static readonly BindableProperty TabHeightProperty = Create(nameof(TabHeight), typeof(double), 0d);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public TabItemCollection Items { get => (TabItemCollection)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public int VisibleHeaderCount { get => (int)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public OverflowMode OverflowMode { get => (OverflowMode)GetValue(OverflowModeProperty); set => SetValue(OverflowModeProperty, value); }
        public Color TabHeaderBackgroundColor { get => (Color)GetValue(TabHeaderBackgroundColorProperty); set => SetValue(TabHeaderBackgroundColorProperty, value); }
        public TabHeaderPosition TabHeaderPosition { get => (TabHeaderPosition)GetValue(TabHeaderPositionProperty); set => SetValue(TabHeaderPositionProperty, value); }
        public double TabHeight { get => (double)GetValue(TabHeightProperty); set => SetValue(TabHeightProperty, value); }

        public OverflowButtonSettings OverflowButtonSettings { get; set; } = new OverflowButtonSettings();

        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; } = new SelectionIndicatorSettings();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }

        static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SfTabView), defaultValue);
        }

        TabItemCollection Watch(TabItemCollection items)
        {
            items.CollectionChanged += OnItemsCollectionChanged;
            return items;
        }

        void OnItemsChanged(TabItemCollection oldItems, TabItemCollection newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsCollectionChanged;
            }
            if (newItems != null)
            {
                Watch(newItems);
                foreach (var item in newItems)
                {
                    item.Parent = this;
                }
            }
        }

        void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems?.Cast<SfTabItem>() ?? Enumerable.Empty<SfTabItem>())
            {
                item.Parent = null;
            }
            foreach (var item in e.NewItems?.Cast<SfTabItem>() ?? Enumerable.Empty<SfTabItem>())
            {
                item.Parent = this;
            }
        }

        void OnSelectedIndexChanged(int index)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = index, Name = Items.ElementAtOrDefault(index)?.Title });
        }
    }
}

namespace Syncfusion.SfTabView.XForms.Base
{
    // Only named in a using directive.
    internal static class TabViewBaseNamespace
    {
    }
}
