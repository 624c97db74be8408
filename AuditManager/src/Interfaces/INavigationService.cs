/*
 * Navigates between pages by string key: Configure maps a key to a page type, and the push, modal
 * and back methods work with those keys, optionally passing a parameter, with animation on by
 * default; CurrentPageKey reports the key of the current page.
 */
using System;
using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    public interface INavigationService
    {
        string CurrentPageKey { get; }

        void Configure(string pageKey, Type pageType);

        Task GoBack();

        Task NavigateModalAsync(string pageKey, bool animated = true);

        Task NavigateModalAsync(string pageKey, object parameter, bool animated = true);

        Task NavigateAsync(string pageKey, bool animated = true);

        Task NavigateAsync(string pageKey, object parameter, bool animated = true);
    }
}
