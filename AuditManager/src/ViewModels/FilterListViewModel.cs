using System.Collections;
using System.Windows.Input;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// State a parent can hand to FiltersListView: its visibility, filters, search text, tags and
    /// the commands of its actions.
    /// </summary>
    public class FilterListViewModel
    {
        public bool IsVisible { get; set; }
        public IEnumerable Filters { get; set; }
        public string Search { get; set; }
        public IEnumerable Tags { get; set; }
        public ICommand ToggleFilterListCommand { get; set; }
        public ICommand CheckedChangedCommand { get; set; }
        public ICommand ResetCommand { get; set; }
        public ICommand ApplyFiltersCommand { get; set; }
    }
}
