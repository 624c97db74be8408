using System;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Models;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class PopupAddDomandaPage : PopupPage
    {
        /// <summary>
        /// Reassigning this after construction does not update BindingContext or what
        /// OnDisappearing reports.
        /// </summary>
        public AddDomandaViewModel Modello { get; set; }

        public PopupAddDomandaPage(int idAudit, int idChecklist, int idCategoria)
        {
            InitializeComponent();

            // Combo box items are displayed by their Name property; the item types must expose it
            // or the list shows blank text.
            this.ComboboxTipiDomande.DisplayMemberPath = "Name";
            this.ComboboxCriticita.DisplayMemberPath = "Name";
            this.ComboboxProcessi.DisplayMemberPath = "Name";
            this.ComboboxDomande.DisplayMemberPath = "Name";
            this.ComboBoxNumeroNote.DisplayMemberPath = "Name";

            // Built before BindingContext is set so the XAML bindings resolve against this
            // instance.
            Modello = new AddDomandaViewModel(idAudit, idChecklist, idCategoria);
            this.BindingContext = this.Modello;

            // Tablets give each panel both columns and its own row (rows 1 to 9, skipping 7).
            // Phones pair panels side by side in columns 0 and 1 on rows 1, 3, 5 and 8. Row
            // indices must match the rows defined in the XAML grid.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Grid.SetColumnSpan(panelTipoDomande, 2); Grid.SetRow(panelTipoDomande, 1); Grid.SetColumn(panelTipoDomande, 0);

                Grid.SetColumnSpan(panelValori, 2); Grid.SetRow(panelValori, 2); Grid.SetColumn(panelValori, 0);

                Grid.SetColumnSpan(panelCriticita, 2); Grid.SetRow(panelCriticita, 3); Grid.SetColumn(panelCriticita, 0);

                Grid.SetColumnSpan(panelPrevedeNc, 2); Grid.SetRow(panelPrevedeNc, 4); Grid.SetColumn(panelPrevedeNc, 0);

                Grid.SetColumnSpan(panelProcessi, 2); Grid.SetRow(panelProcessi, 5); Grid.SetColumn(panelProcessi, 0);

                Grid.SetColumnSpan(panelRequisito, 2); Grid.SetRow(panelRequisito, 6); Grid.SetColumn(panelRequisito, 0);

                Grid.SetColumnSpan(panelNumeroNote, 2); Grid.SetRow(panelNumeroNote, 8); Grid.SetColumn(panelNumeroNote, 0);

                Grid.SetColumnSpan(panelPlaceholderNote, 2); Grid.SetRow(panelPlaceholderNote, 9); Grid.SetColumn(panelPlaceholderNote, 0);

            }
            else
            {
                Grid.SetColumnSpan(panelTipoDomande, 1); Grid.SetRow(panelTipoDomande, 1); Grid.SetColumn(panelTipoDomande, 0);

                Grid.SetColumnSpan(panelValori, 1); Grid.SetRow(panelValori, 1); Grid.SetColumn(panelValori, 1);

                Grid.SetColumnSpan(panelCriticita, 1); Grid.SetRow(panelCriticita, 3); Grid.SetColumn(panelCriticita, 0);

                Grid.SetColumnSpan(panelPrevedeNc, 1); Grid.SetRow(panelPrevedeNc, 3); Grid.SetColumn(panelPrevedeNc, 1);

                Grid.SetColumnSpan(panelProcessi, 1); Grid.SetRow(panelProcessi, 5); Grid.SetColumn(panelProcessi, 0);

                Grid.SetColumnSpan(panelRequisito, 1); Grid.SetRow(panelRequisito, 5); Grid.SetColumn(panelRequisito, 1);

                Grid.SetColumnSpan(panelNumeroNote, 1); Grid.SetRow(panelNumeroNote, 8); Grid.SetColumn(panelNumeroNote, 0);

                Grid.SetColumnSpan(panelPlaceholderNote, 1); Grid.SetRow(panelPlaceholderNote, 8); Grid.SetColumn(panelPlaceholderNote, 1);

            }
        }


        /// <summary>
        /// Shared by all five combo boxes. Selecting a placeholder entry clears the selection, so a
        /// placeholder is never left as the chosen value. Setting SelectedItem to null can raise
        /// this event again with a non-ComboboxItem value, which the type check lets through
        /// without action.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                //Controllo se l'elemento che è stato selezionato è un placeholder
                if ((e.Value is ComboboxItem) && (e.Value as ComboboxItem).IsPlaceholder)
                {
                    (sender as SfComboBox).SelectedItem = null;
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Handlers are attached here and detached in OnDisappearing, so each show adds exactly
            // one subscription per combo box. Moving this to the constructor without also moving
            // the removal would leave the popup without placeholder clearing after it is shown a
            // second time.
            this.ComboboxTipiDomande.SelectionChanged += ComboBox_SelectionChanged;
            this.ComboboxCriticita.SelectionChanged += ComboBox_SelectionChanged;
            this.ComboboxProcessi.SelectionChanged += ComboBox_SelectionChanged;
            this.ComboboxDomande.SelectionChanged += ComboBox_SelectionChanged;
            this.ComboBoxNumeroNote.SelectionChanged += ComboBox_SelectionChanged;

        }

        protected override void OnDisappearing()
        {
            // Called before the base method and before the handlers are detached, so the view
            // model finishes its own teardown while the page is still wired up.
            Modello.OnDisappearing();

            base.OnDisappearing();

            this.ComboboxTipiDomande.SelectionChanged -= ComboBox_SelectionChanged;
            this.ComboboxCriticita.SelectionChanged -= ComboBox_SelectionChanged;
            this.ComboboxProcessi.SelectionChanged -= ComboBox_SelectionChanged;
            this.ComboboxDomande.SelectionChanged -= ComboBox_SelectionChanged;
            this.ComboBoxNumeroNote.SelectionChanged -= ComboBox_SelectionChanged;

            // Runs after the view model's OnDisappearing, so IsDirty already reflects that call.
            // Subscribers to ReloadElenco get the flag as payload and reload the question list
            // only when it is true; the message is sent on every close, including ones where
            // nothing changed.
            MessagingCenter.Send(this, AuditManager.Models.QuestionMessages.ReloadElenco.ToString(), Modello.IsDirty);
        }


        // Método do ciclo de vida da popup
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        // Método do ciclo de vida da popup
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        // Método do ciclo de vida da popup
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        // Método do ciclo de vida da popup
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        // Método do ciclo de vida da popup
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        // Método do ciclo de vida da popup
        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        // Método do ciclo de vida da popup
        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        // Método do ciclo de vida da popup
        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        // ### Backbutton and outside touch processing events ###

        /// <summary>
        /// Invoked when the hardware back button is pressed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a hardware back button is pressed
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Invoked when the background is clicked.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return base.OnBackgroundClicked();
        }

    }
}
