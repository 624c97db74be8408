/*
 * Code-behind for the audit detail form page, which runs a DettaglioViewModel and turns its
 * MessagingCenter messages into UI changes: the busy overlay, alerts, confirmations, the
 * attachment menu, the date picker and going back. OnAppearing subscribes to the messages, creates
 * the view model on first display, sizes the layouts by device idiom and runs the view model's
 * initialization calls. Only then does SetForm attach the change handlers. OnDisappearing detaches
 * the same handlers and subscriptions, so each appearance adds exactly one set. The combo and
 * entry handlers recompute whether the attachment list is shown, using the update check when a
 * detail already exists and the insert check otherwise.
 */
using AuditManager.Controls;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Services;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using System.Collections.Generic;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioPage : BasePage
    {
        public DettaglioViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        public DettaglioPage(NavigationParameterModel parametro)
        {
            try
            {
                // Parametro is stored here, but the view model built from it is created only
                // later, in OnAppearing.
                Parametro = parametro;
                InitializeComponent();
                // The attachment list and the attachment button menu get their item templates in
                // code instead of in XAML.
                listViewAllegati.ItemTemplate = new DataTemplate(CreateAllegatoItemView);
                listViewAllegatiMenu.ItemTemplate = new DataTemplate(LoadAttachButtonTemplate);
            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace unchanged.
                throw;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // These subscriptions are made on every appearance and removed in OnDisappearing, so a
            // page shown again does not receive each message twice.
            MessagingCenter.Subscribe<DettaglioViewModel>(this, Messages.OperationStarted.ToString(), (sender) => {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            // The bool says whether the attachment menu should also be closed once the busy
            // overlay is hidden.
            MessagingCenter.Subscribe<DettaglioViewModel, bool>(this, Messages.OperationFinished.ToString(), (sender, test) => {
                content.IsVisible = true;
                busyindicator.IsBusy = false;

                if (test)
                {
                    HideAttachmentMenu();
                }
            });

            // This subscription is keyed on sender type object, so it handles Reset messages sent
            // with that sender type.
            MessagingCenter.Subscribe<object>(this, Messages.Reset.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                SvuotaForm();
            });

            // The alert and confirm subscriptions share one message name. MessagingCenter keys
            // subscriptions by argument type as well, so AlertModel and ConfirmModel messages
            // reach different handlers.
            MessagingCenter.Subscribe<DettaglioViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alert) => {
                await AlertVibrate(alert);
            });

            MessagingCenter.Subscribe<DettaglioViewModel, ConfirmModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, obj) =>
            {
                // If the user confirms, the form is cleared and scrolled back to the top for
                // another entry. If not, the page is popped.
                if (await App.ShowConfirmAlert(obj))
                {
                    Modello.SvuotaForm();

                    await scrollViewForm.ScrollToAsync(0, 0, true);

                    content.IsVisible = true;
                    busyindicator.IsBusy = false;
                }
                else
                {
                    await TornaIndietro();
                }
            });

            MessagingCenter.Subscribe<DettaglioViewModel, bool>(this, Messages.GoBack.ToString(), async (sender, test) =>
            {
                if (test)
                {
                    await TornaIndietro();
                }
            });

            MessagingCenter.Subscribe<DettaglioViewModel>(this, QuestionMessages.AggiungiAllegato.ToString(), (sender) =>
            {
                ShowAttachmentMenu();
            });

            MessagingCenter.Subscribe<DettaglioViewModel>(this, Messages.OpenPicker.ToString(), sender =>
            {
                // The picker is preset to the view model's expected resolution date. Each message
                // flips IsOpen, so it opens the picker or closes it.
                picker.SelectedItem = Modello.DataPrevistaRisoluzioneAsDate;
                picker.IsOpen = !picker.IsOpen;
            });

            // The view model is created only on first display. Later appearances reuse Modello and
            // its state, yet still run the initialization calls below.
            if (BindingContext == null)
            {
                Modello = new DettaglioViewModel(Parametro);
                BindingContext = Modello;
            }
            
            PosizionaTendine();

            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
            {
                // With PositionProportional and WidthProportional set, (0, 1, 1, 130) anchors the
                // menu to the bottom edge at full width with a fixed height of 130 units.
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 130));
                listViewAllegatiMenu.LayoutManager = new LinearLayout();
                listViewAllegatiMenu.Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal;
            }
            else
            {
                // Phones get a three-column grid, so a taller menu of 320 units leaves room for
                // several rows of buttons.
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 320));
                listViewAllegatiMenu.LayoutManager = new GridLayout()
                {
                    SpanCount = 3
                };
            }
            AbsoluteLayout.SetLayoutFlags(stackLayoutAllegatiMenu, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            comboAttributi1.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi2.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi3.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi4.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi4Multi.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi5.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboStati.DisplayMemberPath = "DescStatoNC";

            // The initialization calls run before SetForm attaches the change handlers, so the
            // initial combo and entry values do not pass through those handlers.
            Modello.SetVisibilities();
            Modello.InitText();
            Modello.InitCombobox();
            Modello.InitRisoluzione();
            Modello.GetAllegati();

            Modello.GeneraBottoniAllegati();

            SetForm();

            // Dirty tracking is cleared after initialization, so values loaded here do not count
            // as user edits.
            Modello.IsDirty = false;
            // The start time kept here is handed to DispatcherTimerEnd in OnDisappearing, together
            // with the audit id and the page name.
            var starttime = FunctionsHelper.DispatcherTimerSetup();
            StartTime = starttime;
        }

        protected override void OnDisappearing()
        {
            // Every handler attached in SetForm is detached here, so a later appearance attaches
            // each one only once.
            comboAttributi1.SelectionChanged -= ComboBox_SelectionChanged;
            comboAttributi2.SelectionChanged -= ComboBox_SelectionChanged;
            comboAttributi3.SelectionChanged -= ComboBox_SelectionChanged;
            comboAttributi4.SelectionChanged -= ComboBox_SelectionChanged;
            comboAttributi4Multi.SelectionChanged -= SfComboBox_SelectionChanged;
            comboAttributi5.SelectionChanged -= ComboBox_SelectionChanged;
            comboStati.SelectionChanged -= ComboBox_SelectionChanged;

            entry1.TextChanged -= Entry_TextChanged;
            entry2.TextChanged -= Entry_TextChanged;
            entry3.TextChanged -= Entry_TextChanged;
            entry4.TextChanged -= Entry_TextChanged;
            entryNote.TextChanged -= Entry_TextChanged;

            MessagingCenter.Unsubscribe<DettaglioViewModel>(this, Messages.OpenPicker.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel, ConfirmModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel, bool>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel>(this, QuestionMessages.AggiungiAllegato.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<DettaglioViewModel, bool>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<object>(this, Messages.Reset.ToString());
            
            // The view model's own cleanup runs before the base call. The timer is closed
            // afterwards and reads Modello.Audit, so Audit must still be set at that point.
            Modello.OnDisappearing();
            base.OnDisappearing();
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "DettaglioPage");
        }

        /// <summary>
        /// Posizionamento dinamico delle combo box
        /// </summary>
        private void PosizionaTendine()
        {
            // All flags are proportional. x=1 with width 0.5 gives an x offset of (1 - 0.5) * 1 =
            // 0.5, which puts a panel on the right half. The same rule with y puts a panel on the
            // bottom half.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // On phones, attribute panels 1 and 2 stack vertically in halves, panels 3 and 4
                // do the same, and panel 5 fills its container.
                AbsoluteLayout.SetLayoutBounds(panelAttributo1, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo1, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo2, new Rectangle(0, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo2, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo3, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo3, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo4, new Rectangle(0, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo4, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo5, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo5, AbsoluteLayoutFlags.All);
            }
            else
            {
                // On larger screens the same panels sit side by side: 1 and 3 on the left half, 2
                // and 4 on the right half, and 5 on the left half.
                AbsoluteLayout.SetLayoutBounds(panelAttributo1, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo1, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo2, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo2, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo3, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo3, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo4, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo4, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(panelAttributo5, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo5, AbsoluteLayoutFlags.All);
            }
        }

        /// <summary>
        /// Handlers are attached here, after initialization, and detached in OnDisappearing. The
        /// same method also removes the busy overlay.
        /// </summary>
        private void SetForm()
        {
            comboAttributi1.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi2.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi3.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi4.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi4Multi.SelectionChanged += SfComboBox_SelectionChanged;
            comboAttributi5.SelectionChanged += ComboBox_SelectionChanged;
            comboStati.SelectionChanged += ComboBox_SelectionChanged;

            entry1.TextChanged += Entry_TextChanged;
            entry2.TextChanged += Entry_TextChanged;
            entry3.TextChanged += Entry_TextChanged;
            entry4.TextChanged += Entry_TextChanged;
            entryNote.TextChanged += Entry_TextChanged;

            content.IsVisible = true;
            busyindicator.IsBusy = false;
        }

        private void SvuotaForm()
        {
            // The multi-select value is reset to an empty list, not to null.
            Modello.SelectedAttributo1 = null;
            Modello.SelectedAttributo2 = null;
            Modello.SelectedAttributo3 = null;
            Modello.SelectedAttributo4 = null;
            Modello.SelectedListAttributo4 = new List<RisposteDettaglioAttributo>();
            Modello.SelectedAttributo5 = null;

            // Count() is never negative, so Stato is cleared whenever Dettaglio is not null.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() >= 0)
            {
                Modello.Stato = null;
            }
        }

        private async Task TornaIndietro()
        {
            await Navigation.PopAsync();
        }

        #region eventi

        void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // This handler is only for the multi-select combo. It turns the selection into the
            // list held in SelectedListAttributo4.
            List<RisposteDettaglioAttributo> res = new List<RisposteDettaglioAttributo>();

            // The value is used when it is a single RisposteDettaglioAttributo or a non-empty
            // list. Anything else leaves the selection as an empty list.
            if (e.Value != null && 
                ((e.Value.GetType() == typeof(RisposteDettaglioAttributo) && (RisposteDettaglioAttributo)e.Value != null)
                || (e.Value is IList any && any.Count > 0)))
            {
                var value = e.Value as IList;

                if (value != null)
                {
                    // On UWP the IList is enumerated directly. On the other platforms it is read
                    // by index as a List<object>.
                    if (Device.RuntimePlatform == "UWP")
                    {
                        foreach (var item in value)
                        {
                            res.Add((RisposteDettaglioAttributo)item);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < (e.Value as List<object>).Count; i++)
                        {
                            var item = (e.Value as List<object>)[i];
                            res.Add((RisposteDettaglioAttributo)item);
                        }
                    }

                    Modello.SelectedListAttributo4 = res;
                }
                else
                {
                    // A single selected item is wrapped in a one-element list, so
                    // SelectedListAttributo4 always holds a list.
                    res.Add((RisposteDettaglioAttributo)e.Value);
                    Modello.SelectedListAttributo4 = res;
                }
            }
            else
            {
                Modello.SelectedListAttributo4 = new List<RisposteDettaglioAttributo>();
            }

            // An existing detail is validated with the update check, and a new one with the insert
            // check.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate();
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert();
            }
        }

        private void ShowAttachmentMenu()
        {
            attachmentMenu.IsVisible = true;
        }

        private void HideAttachmentMenu()
        {
            attachmentMenu.IsVisible = false;
        }

        private void HandleAttach_Tapped(object sender, EventArgs e)
        {
            HideAttachmentMenu();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                // Button_Clicked and StackLayout_Tapped do the same thing: they update when a
                // detail already exists and save otherwise. Both pass "S" as the command
                // parameter.
                Modello.UpdateDetailCommand.Execute("S");
            }
            else
            {
                Modello.SaveDetailCommand.Execute("S");
            }
        }

        private void StackLayout_Tapped(object sender, EventArgs e)
        {
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.UpdateDetailCommand.Execute("S");
            }
            else
            {
                Modello.SaveDetailCommand.Execute("S");
            }
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                // The attachment list is shown only when the form check passes and at least one
                // attachment is available.
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is the same rule as on unfocus, rerun on each keystroke in the five entries
            // attached in SetForm.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
        }
        #endregion
    }
}
