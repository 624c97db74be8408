/*
 * Lets the user pick a date range as the answer to an audit question and saves it as two formatted
 * dates joined by " - ". The constructor reads any saved answer into the calendar's selected
 * range, or uses the current moment for both ends. Calendar selection events keep
 * RispostaAsSelectedRange current. The button handler formats the range back into the answer,
 * saves the question, sets the audit's status, updates signatures, closes the popup and broadcasts
 * the edited question. OnAppearing and OnDisappearing wrap the popup's visible time in a timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Xamarin.Forms;

using AuditManager.Data;
using AuditManager.Extensions;
using AuditManager.Models.Tables;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfCalendar.XForms;
using Rg.Plugins.Popup.Services;
using AuditManager.Models;

namespace AuditManager.Views
{
    public partial class PopupCalendarPage : PopupPage
    {
        /// <summary>
        /// The question row passed in; OnAppearing also makes it the BindingContext, so
        /// Button_Clicked edits this same object.
        /// </summary>
        private ViewAuditDomandeRisposte Parametro { get; set; }
        private SelectionRange _RispostaAsSelectedRange;
        /// <summary>
        /// The setter raises OnPropertyChanged so bindings see each new range.
        /// </summary>
        public SelectionRange RispostaAsSelectedRange
        {
            get => _RispostaAsSelectedRange;
            set
            {
                _RispostaAsSelectedRange = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Holds the value returned by DispatcherTimerSetup on appearing; OnDisappearing passes it
        /// back to DispatcherTimerEnd with the audit id and the page name.
        /// </summary>
        public DateTimeOffset StartTime { get; set; }

        public PopupCalendarPage(ViewAuditDomandeRisposte parametro)
        {
            InitializeComponent();
            Parametro = parametro;
            if (!string.IsNullOrEmpty(Parametro.Risposta))
            {
                // For an answer of the form "start - end", the split gives two entries; both
                // Dates[0] and Dates[1] are read below, so the answer must contain the separator.
                string[] Dates = Parametro.Risposta.Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                // Both dates are read in the Constants.DateTimeFormat that Button_Clicked writes.
                RispostaAsSelectedRange = new SelectionRange(DateTime.ParseExact(Dates[0], Shared.Constants.Constants.DateTimeFormat, CultureInfo.CurrentCulture), DateTime.ParseExact(Dates[1], Shared.Constants.Constants.DateTimeFormat, CultureInfo.CurrentCulture));
            }
            else
            {
                // With a null or empty answer, the range starts and ends at the same current
                // moment.
                RispostaAsSelectedRange = new SelectionRange(DateTime.Now, DateTime.Now);
            }
            // The calendar displays in App.CultureInfo, while the dates above are parsed with
            // CultureInfo.CurrentCulture.
            calendar.Locale = App.CultureInfo;
            calendar.SelectedRange = RispostaAsSelectedRange;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Button_Clicked reads the question back from BindingContext, so the popup must have
            // appeared before the button is clicked.
            this.BindingContext = Parametro;
            StartTime = Helpers.FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Helpers.FunctionsHelper.DispatcherTimerEnd(StartTime, Parametro.IdAudit, "PopupCalendarPage");
        }
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }
        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }
        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }
        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private void SfCalendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null)
            {
                // Replaces the stored range with the calendar's latest selection.
                RispostaAsSelectedRange = (sender as SfCalendar).SelectedRange as SelectionRange;
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {

            var domanda = this.BindingContext as ViewAuditDomandeRisposte;
            Audit audit = App.Database.GetAudit(domanda.IdAudit);
            // Writes the same layout the constructor parses: both dates in
            // Constants.DateTimeFormat around " - ".
            var Risposta = RispostaAsSelectedRange.StartDate.ToString(Shared.Constants.Constants.DateTimeFormat) + " - "
            + RispostaAsSelectedRange.EndDate.ToString(Shared.Constants.Constants.DateTimeFormat);
            domanda.Risposta = Risposta;
            // The colour is derived from the new answer text together with the question type.
            domanda.ColoreRisposta = Helpers.FunctionsHelper.GetColoreRisposta(domanda.Risposta, domanda.IdTipoDomanda);
            domanda.AzzeraRispostaVisible = !string.IsNullOrEmpty(domanda.Risposta);
            if (!string.IsNullOrEmpty(domanda.Risposta))
            {
                domanda.StatoDomanda = (int)QuestionStatus.Completed;
            }
            else
            {
                domanda.StatoDomanda = (int)QuestionStatus.ToDo;
            }
            // The question is saved first, then the audit is set to the Progress status, then the
            // signatures tied to this answer's IdRispostaGuid are updated with false.
            await App.Database.UpdateAuditDomandeRisposteAsync(domanda, true);
            await Helpers.FunctionsHelper.UpdateStatoAudit(audit, (int)AuditStatus.Progress);
            await App.Database.UpdateSignaturesAsync(domanda.IdRispostaGuid, false);

            // After saving, looks for answers to duplicate for this audit and question; a null
            // IdDomanda becomes 0.
            Helpers.DuplicazioneHelper.CercaRisposteDaDuplicare(domanda.IdAudit, domanda.IdDomanda.GetValueOrDefault(), string.Empty);
            await PopupNavigation.Instance.PopAsync();
            // Sent after the popup closes, so listeners on AggiornaDomanda receive the edited
            // question and can refresh it.
            MessagingCenter.Send<object, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiornaDomanda.ToString(), domanda);

        }

        
    }
}
