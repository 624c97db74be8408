// Stand-in for Syncfusion DataSource (Syncfusion.DataSource, shipped with SfListView): the items of
// a list, grouped by the GroupDescriptors' properties in their order (groups in order of first
// appearance) and laid out in DisplayItems as each group's header followed by its subgroups or
// items. It regroups when the source, its collection or the descriptors change, and keeps whether
// each group was expanded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    /// <summary>
    /// Only a property name, read by reflection, in this stub; Syncfusion's GroupDescriptor also
    /// accepts a KeySelector and a Comparer.
    /// </summary>
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    /// <summary>
    /// This stub has no SortDescriptors or Filter as Syncfusion's DataSource has: items keep their
    /// source order, and a change to an item's property does not regroup until the collection
    /// itself changes or Refresh is called.
    /// </summary>
    public class DataSource : IEnumerable
    {
        readonly List<object> displayItems = new List<object>();
        IEnumerable source;

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        internal event Action Changed;

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();

        public IList<object> DisplayItems => displayItems.AsReadOnly();

        public IEnumerable Source
        {
            get => source;
            set
            {
                if (source is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= OnSourceChanged;
                }
                source = value;
                if (source is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += OnSourceChanged;
                }
                Refresh();
            }
        }

        // The items themselves, in display order.
        public IEnumerator GetEnumerator() => displayItems.Where(x => !(x is GroupResult)).GetEnumerator();

        public void Refresh()
        {
            var expanded = new Dictionary<string, bool>();
            foreach (var group in displayItems.OfType<GroupResult>())
            {
                expanded[group.Path] = group.IsExpand;
            }
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            displayItems.Clear();
            if (GroupDescriptors.Count == 0)
            {
                displayItems.AddRange(items);
            }
            else
            {
                Lay(Group(items, 0, string.Empty, expanded));
            }
            Changed?.Invoke();
        }

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        List<GroupResult> Group(List<object> items, int level, string parentPath, Dictionary<string, bool> expanded)
        {
            var property = GroupDescriptors[level].PropertyName;
            var groups = new List<GroupResult>();
            foreach (var item in items)
            {
                var key = item?.GetType().GetProperty(property)?.GetValue(item);
                var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                if (group == null)
                {
                    group = new GroupResult { Key = key, Level = level + 1, Path = parentPath + "\u001f" + key };
                    // A group seen before keeps its expanded state across regrouping, matched by
                    // its chain of key texts; a new group starts expanded.
                    group.IsExpand = !expanded.TryGetValue(group.Path, out var wasExpanded) || wasExpanded;
                    groups.Add(group);
                }
                group.Records.Add(item);
            }
            if (level + 1 < GroupDescriptors.Count)
            {
                foreach (var group in groups)
                {
                    group.SubGroups = Group(group.Records, level + 1, group.Path, expanded);
                }
            }
            return groups;
        }

        void Lay(List<GroupResult> groups)
        {
            foreach (var group in groups)
            {
                displayItems.Add(group);
                if (group.SubGroups != null)
                {
                    Lay(group.SubGroups);
                }
                else
                {
                    displayItems.AddRange(group.Records);
                }
            }
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    // One group: Items are all the items under it (also through its subgroups), Count their
    // number; SubGroups is null at the last grouping level. Level starts at 1.
    public class GroupResult : INotifyPropertyChanged
    {
        internal readonly List<object> Records = new List<object>();
        internal string Path;
        bool isExpand = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Key { get; internal set; }

        public int Level { get; internal set; }

        public int Count => Records.Count;

        public IEnumerable Items => Records;

        public List<GroupResult> SubGroups { get; internal set; }

        public bool IsExpand
        {
            get => isExpand;
            internal set
            {
                if (isExpand != value)
                {
                    isExpand = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpand)));
                }
            }
        }
    }

    public static class DataSourceExtensions
    {
        public static List<T> ToList<T>(this IEnumerable source) => Enumerable.ToList(source.Cast<T>());
    }
}
