using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    /// <summary>
    /// Wrapper interface to expose PopupNavigation.PopupStack through DI since it's a static class
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// Gets the page stack.
        /// </summary>
        /// <value>The page stack.</value>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// Pushs the asynchronous.
        /// </summary>
        /// <returns>The asynchronous.</returns>
        /// <param name="page">Page.</param>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>
        /// Pops the asynchronous.
        /// </summary>
        /// <returns>The asynchronous.</returns>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        Task PopAsync(bool animate = true);

        /// <summary>
        /// Pops all asynchronous.
        /// </summary>
        /// <returns>The all asynchronous.</returns>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        Task PopAllAsync(bool animate = true);

        /// <summary>
        /// Removes the page asynchronous.
        /// </summary>
        /// <returns>The page asynchronous.</returns>
        /// <param name="page">Page.</param>
        /// <param name="animate">If set to <c>true</c> animate.</param>
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}
