/*
 * Splash page that owns its view model, runs its login check on each appearance and notifies it on
 * disappearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AuditManager.ViewModels;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenPage : BasePage
    {
        #region Properties

        private SplashScreenViewModel Modello => BindingContext as SplashScreenViewModel;

        #endregion

        // **
        // ** Constructors
        // **
        public SplashScreenPage ()
        {
            // Set before InitializeComponent so the XAML bindings find the view model when they
            // are created.
            this.BindingContext = new SplashScreenViewModel( this.Navigation );
            ToolbarItems.Clear( );
            InitializeComponent ();
        }

        // ** OnAppearing
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // This runs inside async void, so the page lifecycle does not wait for the check to
            // finish.
            await Modello.CheckLoginAsync();
        }

        protected override void OnDisappearing()
        {
            Modello.OnDisappearing();
            base.OnDisappearing();
        }
    }
}
