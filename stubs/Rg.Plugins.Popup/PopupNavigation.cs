// Stand-in for Rg.Plugins.Popup's PopupNavigation (Rg.Plugins.Popup): the stack of popups on
// screen, topmost last. Pushing shows a page, popping or removing closes it; the headless
// Android platform lists the stack as pages above the app's own (Popup.Init).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        sealed class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack.ToArray();

            /// <summary>
            /// No method here uses animate, so a popup never animates when it is pushed or removed;
            /// Rg.Plugins.Popup animates it when animate is true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null || stack.Contains(page))
                {
                    throw new InvalidOperationException("The page is null or already in the popup stack.");
                }
                stack.Add(page);
                return page.Show();
            }

            public Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0)
                {
                    throw new InvalidOperationException("No page in the popup stack.");
                }
                return RemovePageAsync(stack[stack.Count - 1], animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (stack.Count > 0)
                {
                    await PopAsync(animate);
                }
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!stack.Remove(page))
                {
                    throw new InvalidOperationException("The page is not in the popup stack.");
                }
                return page.Hide();
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }
    }
}
