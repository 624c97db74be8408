/*
 * Observable collection of items tagged with a group key. The constructor adds the items straight
 * to Items, so no change notifications fire while the collection is being filled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AuditManager.Helpers
{
    public class GroupingHelper<K, T> : ObservableCollection<T>
    {
        #region Public Constructors

        public GroupingHelper(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }

        #endregion Public Constructors

        #region Public Properties

        public K Key { get; private set; }

        #endregion Public Properties
    }
}
