/*
 * Code-behind for the job list page. It makes sure a ListaLavoriViewModel is the binding context.
 * On each appearance it syncs the left menu's segmented filter with App.LavoriAssegnatiFiltro;
 * when that filter is null, it instead clears any selected service type and re-applies the
 * filters. Filter popups are created on first use and then reused, and the swipe handlers keep at
 * most one row swiped open.
 */
using System;
using System.Linq;
using AuditManager.Controls;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.Utils;
using AuditManager.ViewModels;
using PropertyChanged;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	[AddINotifyPropertyChangedInterface]
    public partial class ListaLavoriPage : BasePage
    {
        public ListaLavoriPage()
        {
            this.InitializeComponent();
            // When the XAML already supplies a context, that context is kept and only given this
            // page's Navigation. A context of any other type makes the cast throw.
            if (this.BindingContext == null)
                this.BindingContext = new ListaLavoriViewModel(this.Navigation);
            else
                ((ListaLavoriViewModel)this.BindingContext).Navigation = this.Navigation;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (App.LavoriAssegnatiFiltro != null)
            {
                // The menu is detached while SelectedIndex is set, the view model is told directly
                // through OnSelectedFilterIndexChanged, and only then is the binding restored.
                this.leftMenu.BindingContext = null;
                this.leftMenu.SegmentedControl.SelectedIndex = App.LavoriAssegnatiFiltro.Tipo;
                var vm = (this.BindingContext as ListaLavoriViewModel);
                if (vm != null)
                    vm.OnSelectedFilterIndexChanged( this.leftMenu.SegmentedControl);

                this.leftMenu.BindingContext = this.BindingContext;
            }
            else
            {
                this.leftMenu.BindingContext = null;
                // An index of -1 leaves no segment selected.
                this.leftMenu.SegmentedControl.SelectedIndex = -1;
                var vm = (this.BindingContext as ListaLavoriViewModel);
                if (vm != null)
                {
                    // The type flags are cleared and the filters re-applied only when a service
                    // type is actually selected.
                    if (vm.SelectedTipologiaServizio != null)
                    {
                        foreach (var item in vm.FiltriTipologieServizi)
                            item.IsSelezionato = false;
                        vm.SelectedTipologiaServizio = null;
                        vm.AplicaFiltri();
                    }
                    // Each extra filter's checkbox is rebuilt from whether FiltroAccettato
                    // contains it.
                    foreach (var item in vm.adicFilters)
                        item.IsChecked = vm.FiltroAccettato.Contains(item);
                }
                this.leftMenu.BindingContext = this.BindingContext;
            }
        }


        private FilterAppuntamentiPage _filterAppuntamentiPage;
        private async void OnFilterClicked(object sender, EventArgs e)
        {
            // The same popup instance is pushed every time, so its state persists between
            // openings.
            if (_filterAppuntamentiPage == null)
                _filterAppuntamentiPage = new FilterAppuntamentiPage();
            await PopupNavigation.PushAsync(_filterAppuntamentiPage);
        }

        private FilterPage _filterPage;
        private async void OnFilterCompletatiClicked(object sender, EventArgs e)
        {
            if (_filterPage == null)
                _filterPage = new FilterPage();
            await PopupNavigation.PushAsync(_filterPage);
        }

        private async void OnMassivaClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EntryPointMassivaPage());
        }

        private void ListaLavori_OnSwiping(object sender, SwipingEventArgs e)
        {
            ((SwipeView)sender).SwipeTransitionMode = SwipeTransitionMode.Drag;
        }

        private void ListaLavori_OnSwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            ((SwipeView)sender).SwipeTransitionMode = SwipeTransitionMode.Drag;
            // A closed swipe resets the list. An open one clears IsSwiped on every other job, so
            // only the sender's row stays swiped.
            if (e.IsOpen == false)
                this.lvLavori.ResetSwipe();
            else
            {
                foreach (LavoroDaEseguire lavoro in this.lvLavori.DataSource)
                    if (lavoro != ((SwipeContentView)sender).BindingContext)
                        lavoro.IsSwiped = false;
            }
        }
    }
}
