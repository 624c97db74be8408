/*
 * A popup edits the note of one audit answer, split into seven slots, each shown as either a
 * free-text entry or a combo box of note attributes. The constructor stores the answer row.
 * OnAppearing fills the visible combos, makes the row the binding context and starts a timer that
 * OnDisappearing closes for the same audit. On save, the slots are joined into one pipe-terminated
 * string. The row and the audit state are then written, signatures are cleared, a duplication
 * search runs, the popup closes and the updated row is broadcast through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Acr.UserDialogs;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Data;
using AuditManager.Helpers;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupNotePage : PopupPage
    {
        /// <summary>
        /// The answer row being edited. Its NotaComboSplitVisible, NotaTextSplitVisible and
        /// ComboBoxAttributiNote collections are read at indices 0 to 6, so each must hold at least
        /// seven entries.
        /// </summary>
        private ViewAuditDomandeRisposte Parametro { get; set; }
        public DateTimeOffset StartTime { get; set; }

        /// <summary>
        /// Only stores the row; no control is filled until OnAppearing runs.
        /// </summary>
        public PopupNotePage(ViewAuditDomandeRisposte parametro)
        {
            InitializeComponent();

            Parametro = parametro;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A combo gets a data source only when its slot is flagged visible. Its items are
            // shown by DescNoteAttributo and later cast to NoteAttributo on save, so each
            // attribute list must contain NoteAttributo objects.
            if (Parametro.NotaComboSplitVisible[0])
            {
                comboBox0.DisplayMemberPath = "DescNoteAttributo";
                comboBox0.DataSource = Parametro.ComboBoxAttributiNote[0];
            }
            if (Parametro.NotaComboSplitVisible[1])
            {
                comboBox1.DisplayMemberPath = "DescNoteAttributo";
                comboBox1.DataSource = Parametro.ComboBoxAttributiNote[1];
            }
            if (Parametro.NotaComboSplitVisible[2])
            {
                comboBox2.DisplayMemberPath = "DescNoteAttributo";
                comboBox2.DataSource = Parametro.ComboBoxAttributiNote[2];
            }
            if (Parametro.NotaComboSplitVisible[3])
            {
                comboBox3.DisplayMemberPath = "DescNoteAttributo";
                comboBox3.DataSource = Parametro.ComboBoxAttributiNote[3];
            }
            if (Parametro.NotaComboSplitVisible[4])
            {
                comboBox4.DisplayMemberPath = "DescNoteAttributo";
                comboBox4.DataSource = Parametro.ComboBoxAttributiNote[4];
            }
            if (Parametro.NotaComboSplitVisible[5])
            {
                comboBox5.DisplayMemberPath = "DescNoteAttributo";
                comboBox5.DataSource = Parametro.ComboBoxAttributiNote[5];
            }
            if (Parametro.NotaComboSplitVisible[6])
            {
                comboBox6.DisplayMemberPath = "DescNoteAttributo";
                comboBox6.DataSource = Parametro.ComboBoxAttributiNote[6];
            }

            // Set after the combos are filled. SaveButton_Clicked reads the row back from
            // BindingContext, so the row it edits is this same Parametro object.
            BindingContext = Parametro;

            // The value from DispatcherTimerSetup is kept so OnDisappearing can pass it back
            // together with the audit id and the page name.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            FunctionsHelper.DispatcherTimerEnd(StartTime, Parametro.IdAudit, "PopupNotePage");
        }

        // ### Methods for supporting animations in your popup page ###

        // Invoked before an animation appearing
        protected override void OnAppearingAnimationBegin()
        {
            // This and the following animation, back-button and background overrides only delegate
            // to the base class, so the popup keeps the base popup behaviour.
            base.OnAppearingAnimationBegin();
        }

        // Invoked after an animation appearing
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        // Invoked before an animation disappearing
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        // Invoked after an animation disappearing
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

        // ### Overrided methods which can prevent closing a popup page ###

        // Invoked when a hardware back button is pressed
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Closes the popup with animation without touching the note; nothing is saved or
        /// broadcast.
        /// </summary>
        async void ResetButton_Clicked(object sender, EventArgs e)
        {
            // Chiude la pagina PopupNote
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// The audit is loaded before any write, because UpdateStatoAudit needs it after the answer
        /// has been saved.
        /// </summary>
        async void SaveButton_Clicked(object sender, EventArgs e)
        {

            // recupera la domanda dal binding context
            ViewAuditDomandeRisposte domanda = BindingContext as ViewAuditDomandeRisposte;

            // Trova i dati dell'audit
            Audit audit = await App.Database.GetAuditAsync(domanda.IdAudit);

            // crea la nota
            string nota;
            // Each slot adds exactly one trailing pipe. The text entry wins if its slot is
            // text-visible. Otherwise the selected attribute's IdNoteAttributo is used, and if
            // nothing is selected only the pipe is added. A null entry text adds nothing before
            // the pipe. For example, text "abc" in slot 0, attribute id 5 in slot 1 and nothing
            // else gives "abc|5||||||", which always holds seven pipes.
            if (Parametro.NotaTextSplitVisible[0])
            {
                nota = entry0.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[0] && comboBox0.SelectedItem != null)
            {
                nota = $"{((NoteAttributo)comboBox0.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota = "|";
            }
            if (Parametro.NotaTextSplitVisible[1])
            {
                nota += entry1.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[1] && comboBox1.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox1.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }
            if (Parametro.NotaTextSplitVisible[2])
            {
                nota += entry2.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[2] && comboBox2.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox2.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }
            if (Parametro.NotaTextSplitVisible[3])
            {
                nota += entry3.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[3] && comboBox3.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox3.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }
            if (Parametro.NotaTextSplitVisible[4])
            {
                nota += entry4.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[4] && comboBox4.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox4.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }
            if (Parametro.NotaTextSplitVisible[5])
            {
                nota += entry5.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[5] && comboBox5.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox5.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }
            if (Parametro.NotaTextSplitVisible[6])
            {
                nota += entry6.Text + "|";
            }
            else if (Parametro.NotaComboSplitVisible[6] && comboBox6.SelectedItem != null)
            {
                nota += $"{((NoteAttributo)comboBox6.SelectedItem).IdNoteAttributo}|";
            }
            else
            {
                nota += "|";
            }


            // domanda is the same object as Parametro, so the in-memory row changes before the
            // database write.
            domanda.Note = nota;

            // Aggiorna il db
            await App.Database.UpdateAuditDomandeRisposteAsync(domanda, true);

            // Aggiorna il database online
            await FunctionsHelper.UpdateStatoAudit(audit, (int)StatoAudit.InCorso);
            // The answer's signatures are invalidated after the answer and the audit state have
            // been updated.
            await App.Database.UpdateSignaturesAsync(Parametro.IdRispostaGuid, false);
            // Called after the save, with the answer's audit, its question id (0 when IdDomanda
            // has no value) and an empty string. The popup is then closed, and only afterwards is
            // the AggiornaDomanda message sent with the updated row, so listeners update the
            // question after the popup is gone.
            DuplicazioneHelper.CercaRisposteDaDuplicare(domanda.IdAudit, domanda.IdDomanda.GetValueOrDefault(), "");

            // Chiude la pagina PopupNote
            await PopupNavigation.Instance.PopAsync(true);

            // aggiorna la domanda nell'audit
            MessagingCenter.Send<object, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiornaDomanda.ToString(), domanda);
        }
    }
}
