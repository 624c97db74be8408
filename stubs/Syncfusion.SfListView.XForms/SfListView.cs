// Stand-in for Syncfusion SfListView (Syncfusion.SfListView.XForms): a list that holds its items,
// groups them through its DataSource, keeps the selection in SelectedItems and raises the tap,
// selection and group events. Nothing is drawn: Tap and Hold play a user's gesture on an item or a
// group header, CreateRowView builds the row a template gives for an item. Selection set from code
// (SelectedItems, SelectedItem) raises no selection event; a user's gesture does. Loaded is queued
// on the main thread when the list first gets a parent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/listview", "Syncfusion.ListView.XForms")]

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public enum TouchGesture { SingleTap, Hold }

    public enum AutoFitMode { None, Height, DynamicHeight }

    public enum Orientation { Vertical, Horizontal }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangingEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class GroupExpandCollapseChangingEventArgs : EventArgs
    {
        public IList<GroupResult> Groups { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ListViewLoadedEventArgs : EventArgs
    {
    }

    public abstract class LayoutBase
    {
        internal SfListView ListView;

        internal virtual int Columns => 1;

        // Rows are the list's DisplayItems (group headers included); the index is checked.
        public void ScrollToRowIndex(int rowIndex, ScrollToPosition position, bool disableAnimation)
        {
            // Nothing scrolls in this stub: position and disableAnimation are ignored, and a valid
            // index just returns, whereas the real layout brings that row into view.
            if (ListView == null || rowIndex < 0 || rowIndex >= ListView.DataSource.DisplayItems.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(rowIndex));
            }
        }
    }

    public class LinearLayout : LayoutBase
    {
    }

    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 2;

        internal override int Columns => Math.Max(1, SpanCount);
    }

    public class ZoomBehavior
    {
        public object Behavior { get; set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(object), null, (l, n) => l.DataSource.Source = n as System.Collections.IEnumerable);
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty SelectedItemTemplateProperty = Create(nameof(SelectedItemTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty HeaderTemplateProperty = Create(nameof(HeaderTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty TapCommandProperty = Create(nameof(TapCommand), typeof(ICommand), null);
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), typeof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty = Create(nameof(SelectionGesture), typeof(TouchGesture), TouchGesture.SingleTap);
        public static readonly BindableProperty SelectedItemProperty = Create(nameof(SelectedItem), typeof(object), null, (l, n) => l.OnSelectedItemChanged(n), BindingMode.TwoWay);
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), typeof(AutoFitMode), AutoFitMode.None);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), 40d, (l, n) => l.container.Changed());
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), typeof(Thickness), default(Thickness), (l, n) => l.container.Changed());
        public static readonly BindableProperty FocusBorderThicknessProperty = Create(nameof(FocusBorderThickness), typeof(Thickness), default(Thickness));
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(Orientation), Orientation.Vertical);
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create(nameof(AllowGroupExpandCollapse), typeof(bool), false);

        readonly VisualContainer container;
        LayoutBase layoutManager;
        bool loaded;
        bool syncingSelection;

        public SfListView()
        {
            container = new VisualContainer(this);
            DataSource = new Syncfusion.DataSource.DataSource();
            DataSource.Changed += container.Changed;
            LayoutManager = new LinearLayout();
            SelectedItems.CollectionChanged += (s, e) => SyncSelectedItem();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GroupExpandCollapseChangingEventArgs> GroupExpanding;
        public event EventHandler<ListViewLoadedEventArgs> Loaded;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public Thickness FocusBorderThickness { get => (Thickness)GetValue(FocusBorderThicknessProperty); set => SetValue(FocusBorderThicknessProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }

        public Syncfusion.DataSource.DataSource DataSource { get; }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public ZoomBehavior ZoomBehavior { get; } = new ZoomBehavior();

        public LayoutBase LayoutManager
        {
            get => layoutManager;
            set
            {
                layoutManager = value;
                if (value != null)
                {
                    value.ListView = this;
                }
                container.Changed();
            }
        }

        internal VisualContainer Container => container;

        public void CollapseAll() => SetExpanded(false);

        // Rows are rebuilt on demand (CreateRowView), so refreshing means regrouping the items.
        public void RefreshListViewItem(int startIndex = -1, int endIndex = -1, bool canReload = false) => DataSource.Refresh();

        // Plays a user's tap: a group header expands (GroupExpanding may cancel) or collapses; an
        // item is selected when SelectionGesture is SingleTap, then ItemTapped and TapCommand run.
        public void Tap(object itemData)
        {
            CheckShown(itemData);
            if (itemData is GroupResult group)
            {
                ToggleGroup(group);
                return;
            }
            if (SelectionGesture == TouchGesture.SingleTap)
            {
                Select(itemData);
            }
            var args = new ItemTappedEventArgs { ItemData = itemData };
            ItemTapped?.Invoke(this, args);
            if (TapCommand != null && TapCommand.CanExecute(args))
            {
                TapCommand.Execute(args);
            }
        }

        // Plays a user's long press: it selects when SelectionGesture is Hold.
        public void Hold(object itemData)
        {
            CheckShown(itemData);
            if (SelectionGesture == TouchGesture.Hold && !(itemData is GroupResult))
            {
                Select(itemData);
            }
        }

        // The row the list would show for an item or a group header, bound to it.
        public View CreateRowView(object itemData)
        {
            var template = itemData is GroupResult ? GroupHeaderTemplate
                : SelectedItemTemplate != null && SelectedItems.Contains(itemData) ? SelectedItemTemplate : ItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(itemData, this);
            }
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = itemData;
                view.Parent = this;
            }
            return view;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null && !loaded)
            {
                loaded = true;
                Device.BeginInvokeOnMainThread(() => Loaded?.Invoke(this, new ListViewLoadedEventArgs()));
            }
        }

        // Height of all rows: group headers take a row each, items fill the layout's columns.
        internal double TotalExtent()
        {
            int columns = layoutManager?.Columns ?? 1;
            int rows = 0;
            int run = 0;
            foreach (var item in DataSource.DisplayItems)
            {
                if (item is GroupResult)
                {
                    rows += (run + columns - 1) / columns + 1;
                    run = 0;
                }
                else
                {
                    run++;
                }
            }
            rows += (run + columns - 1) / columns;
            // AutoFitMode is not applied here, so every row counts as ItemSize plus the vertical
            // spacing, whereas the real list with AutoFitMode sizes rows to their content. For
            // example, a header followed by three items in a two-column grid gives 1 + (3 + 1) / 2
            // = 3 rows.
            return rows * (ItemSize + ItemSpacing.VerticalThickness);
        }

        void CheckShown(object itemData)
        {
            if (!DataSource.DisplayItems.Contains(itemData))
            {
                throw new ArgumentException("The item is not in the list.", nameof(itemData));
            }
        }

        void Select(object item)
        {
            if (SelectionMode == SelectionMode.None)
            {
                return;
            }
            var added = new List<object>();
            var removed = new List<object>();
            if (SelectedItems.Contains(item))
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    return;
                }
                removed.Add(item);
            }
            else
            {
                added.Add(item);
                if (SelectionMode != SelectionMode.Multiple)
                {
                    removed.AddRange(SelectedItems);
                }
            }
            var changing = new ItemSelectionChangingEventArgs { AddedItems = added };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                return;
            }
            foreach (var removedItem in removed)
            {
                SelectedItems.Remove(removedItem);
            }
            foreach (var addedItem in added)
            {
                SelectedItems.Add(addedItem);
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }

        void ToggleGroup(GroupResult group)
        {
            if (!AllowGroupExpandCollapse)
            {
                return;
            }
            if (group.IsExpand)
            {
                // Collapsing raises no event in this stub and cannot be cancelled, whereas the
                // real list raises GroupCollapsing first.
                group.IsExpand = false;
                return;
            }
            var args = new GroupExpandCollapseChangingEventArgs { Groups = new List<GroupResult> { group } };
            GroupExpanding?.Invoke(this, args);
            if (!args.Cancel)
            {
                group.IsExpand = true;
            }
        }

        void SetExpanded(bool expanded)
        {
            foreach (var group in DataSource.DisplayItems.OfType<GroupResult>())
            {
                group.IsExpand = expanded;
            }
        }

        void SyncSelectedItem()
        {
            if (!syncingSelection)
            {
                syncingSelection = true;
                SelectedItem = SelectedItems.LastOrDefault();
                syncingSelection = false;
            }
        }

        void OnSelectedItemChanged(object item)
        {
            if (!syncingSelection)
            {
                syncingSelection = true;
                SelectedItems.Clear();
                if (item != null)
                {
                    SelectedItems.Add(item);
                }
                syncingSelection = false;
            }
        }

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfListView, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfListView), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfListView)b, n)));
        }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    // The list's row panel: TotalExtent is the height of all its rows; PropertyChanged tells when
    // it may have changed.
    public class VisualContainer : BindableObject
    {
        readonly SfListView listView;

        internal VisualContainer(SfListView listView)
        {
            this.listView = listView;
        }

        public double TotalExtent => listView.TotalExtent();

        internal void Changed() => OnPropertyChanged(nameof(TotalExtent));
    }

    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(this SfListView listView) => listView.Container;
    }
}

namespace Syncfusion.XForms.List
{
    // Only named in a using directive.
    internal static class ListNamespace
    {
    }
}
