// Stand-in for Rg.Plugins.Popup's PopupPage (Rg.Plugins.Popup): a page shown above the app's
// pages by PopupNavigation. Showing it runs the appearing animation hooks around Appearing;
// closing it runs the disappearing hooks around Disappearing. A tap on the background
// (SendBackgroundClick) closes it unless OnBackgroundClicked says otherwise.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasKeyboardOffsetProperty = BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        // What OnBackgroundClicked answers by default: true closes the popup.
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        // A tap on the background around the popup's content.
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked() && PopupNavigation.Instance.PopupStack.Contains(this))
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        // Returns true when the popup should close.
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        protected virtual void OnAppearingAnimationBegin()
        {
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        protected virtual void OnDisappearingAnimationEnd()
        {
        }

        protected virtual Task OnAppearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisappearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisappearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        // Shown as part of the app: app resources and styles reach it, and it gets Appearing.
        internal async Task Show()
        {
            Parent = Application.Current;
            IsPlatformEnabled = true;
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            SendAppearing();
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        internal async Task Hide()
        {
            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            SendDisappearing();
            Parent = null;
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }
    }
}
