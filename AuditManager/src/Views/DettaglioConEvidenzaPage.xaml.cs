/*
 * Drives a detail form with evidence: attribute combo boxes, text entries, an attachment list and
 * a pop-up attachment menu, all bound to a DettaglioConEvidenzaViewModel. The view model talks
 * back to the page through MessagingCenter messages, which toggle the busy indicator, show alerts
 * or confirmations, navigate back, open the attachment menu and the date picker. OnAppearing
 * subscribes to those messages, creates the view model on first appearance, lays out panels by
 * device idiom, runs the view model's loading steps and only then attaches the input handlers.
 * OnDisappearing detaches them, tells the view model, and reports the time spent on the page with
 * the audit id. Every input handler recomputes ListaAllegatiVisibile, choosing the update or
 * insert check by whether Dettaglio has entries.
 */
using AuditManager.Controls;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Threading.Tasks;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        /// <summary>
        /// Assigned only in OnAppearing, and only while BindingContext is null, so the same view
        /// model and its state are kept across later appearances.
        /// </summary>
        public DettaglioConEvidenzaViewModel Modello { get; set; }
        /// <summary>
        /// Set once in the constructor and handed to the view model constructor on the first
        /// OnAppearing.
        /// </summary>
        private NavigationParameterModel Parametro { get; set; }
        public DettaglioConEvidenzaPage(NavigationParameterModel parametro)
        {
            try
            {
                Parametro = parametro;
                InitializeComponent();
                // Attachment list rows get their views from a factory through a DataTemplate,
                // while the menu receives a ready-made template.
                listViewAllegati.ItemTemplate = new DataTemplate(CreaTemplateAllegato);
                listViewAllegatiMenu.ItemTemplate = CreaTemplateBottoneAllegato();
            }
            catch 
            {
                throw;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions are added on every appearance; the matching Unsubscribe calls in
            // OnDisappearing keep one handler per message instead of one per visit.
            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel>(this, Models.Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            // A true payload also closes the attachment menu once the operation ends.
            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel,bool>(this, Models.Messages.OperationFinished.ToString(), (sender, test) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                if (test)
                {
                    HideAttachmentMenu();
                }
            });

            // Subscribed with sender type object, so a Reset from any sender clears the
            // selections.
            MessagingCenter.Subscribe<object>(this, Models.Messages.Reset.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                SvuotaForm();
            });


            // This and the next subscription share the DisplayAlertMessage key, but
            // MessagingCenter tells them apart by payload type: an AlertModel reaches this
            // handler, a ConfirmModel the next one.
            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel, AlertModel>(this, Models.Messages.DisplayAlertMessage.ToString(), async (sender, alert) =>
            {
                await AlertVibrate(alert);
            });

            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel, ConfirmModel>(this, Models.Messages.DisplayAlertMessage.ToString(), async (sender, obj) =>
            {
                // Confirming empties the evidence form for another entry and scrolls back to
                // entry1; declining leaves the page.
                if (await App.ShowConfirmAlert(obj))
                {
                    Modello.SvuotaEvidenzaForm();
                    await scrollViewForm.ScrollToAsync(entry1, ScrollToPosition.Start, true);
                }
                else
                {
                    await TornaIndietro();
                }
            });

            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel, bool>(this, Models.Messages.GoBack.ToString(), async (sender, test) =>
            {
                if (test)
                {
                    await TornaIndietro();
                }
            });

            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel>(this, QuestionMessages.AggiungiAllegato.ToString(), (sender) =>
            {
                ShowAttachmentMenu();
            });

            MessagingCenter.Subscribe<DettaglioConEvidenzaViewModel>(this, Models.Messages.OpenPicker.ToString(), (sender) =>
            {
                // The picker is preloaded with the current date, and its open state is toggled, so
                // a second message closes it.
                picker.SelectedItem = Modello.DataPrevistaRisoluzioneAsDate;
                picker.IsOpen = !picker.IsOpen;
            });


            // Creating the view model only when none is bound keeps entered data when the page
            // reappears after a pushed page returns.
            if (BindingContext is null)
            {
                Modello = new DettaglioConEvidenzaViewModel(Parametro);
                BindingContext = Modello;
            }
            
            PosizionaTendine();

            // Desktop and tablet get a 130-unit strip with a horizontal list; phones get a
            // 320-unit three-column grid. With x and y proportional at (0, 1) the menu is anchored
            // to the bottom edge, and proportional width 1 spans the full width while the height
            // stays absolute.
            if (Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.Tablet)
            {
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 130));
                listViewAllegatiMenu.LayoutManager = new Syncfusion.ListView.XForms.LinearLayout();
                listViewAllegatiMenu.Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal;
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 320));
                listViewAllegatiMenu.LayoutManager = new Syncfusion.ListView.XForms.GridLayout { SpanCount = 3 };
            }
            AbsoluteLayout.SetLayoutFlags(stackLayoutAllegatiMenu, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);

            // Each combo box shows the named property of its items as display text.
            comboAttributi1.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi2.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi3.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi4.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi4Multi.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboAttributi5.DisplayMemberPath = "DescRisposteDettaglioAttributo";
            comboStati.DisplayMemberPath = "DescStatoNC";

            // The view model loads visibilities, texts, combo contents, resolution data,
            // attachments and attachment buttons before SetForm hooks up the handlers, so changes
            // made while loading reach none of this page's handlers.
            Modello.SetVisibilities();

            Modello.InitText();
            Modello.InitCombobox();
            Modello.InitRisoluzione();
            Modello.GetAllegati();
            Modello.GeneraBottoniAllegati();

            SetForm();
            // Reset after loading so that filling the form is not counted as an edit.
            Modello.IsDirty = false;

            // The window resizes for the soft keyboard while this page is shown; OnDisappearing
            // restores Pan.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current, WindowSoftInputModeAdjust.Resize);

            // The start time is paired with DispatcherTimerEnd in OnDisappearing.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            // These mirror the handlers SetForm attaches on every appearance; without removal they
            // would pile up and fire repeatedly.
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

            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel>(this, Models.Messages.OpenPicker.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel, AlertModel>(this, Models.Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel, ConfirmModel>(this, Models.Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel, bool>(this, Models.Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel>(this, QuestionMessages.AggiungiAllegato.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel>(this, Models.Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<DettaglioConEvidenzaViewModel, bool>(this, Models.Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<object>(this, Models.Messages.Reset.ToString());
            Modello.OnDisappearing();
            base.OnDisappearing();
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current, WindowSoftInputModeAdjust.Pan);
            // Reads Modello.Audit, so the view model and its audit must still be set when the page
            // disappears.
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "DettaglioConEvidenzaPage");
        }

        /// <summary>
        /// All bounds are proportional (x, y, width, height). On phones panels 1 and 3 fill the top
        /// half and 2 and 4 the bottom half, while 5 fills its area. On other devices 1 and 3 take
        /// the left half and 2 and 4 the right half, and 5 takes the left half.
        /// </summary>
        private void PosizionaTendine()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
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
        /// Runs at the end of every OnAppearing; it attaches the handlers that OnDisappearing
        /// removes and shows the content.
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

        /// <summary>
        /// Clears all attribute selections; the multi-select gets a new empty list rather than
        /// null, so consumers can count it.
        /// </summary>
        private void SvuotaForm()
        {
            Modello.SelectedAttributo1 = null;
            Modello.SelectedAttributo2 = null;
            Modello.SelectedAttributo3 = null;
            Modello.SelectedAttributo4 = null;
            Modello.SelectedListAttributo4 = new List<RisposteDettaglioAttributo>();
            Modello.SelectedAttributo5 = null;

            // Stato is cleared whenever Dettaglio is non-null, because any count, zero included,
            // passes the check.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() >= 0)
            {
                Modello.Stato = null;
            }
        }

        /// <summary>
        /// Popping the page also triggers OnDisappearing, which removes the subscriptions and
        /// handlers.
        /// </summary>
        private async Task TornaIndietro()
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Turns the multi-select value into a List of RisposteDettaglioAttributo for
        /// SelectedListAttributo4. A null value or an empty list gives an empty list, and a
        /// non-list single item gives a one-element list. For example, two selected items give a
        /// list of two.
        /// </summary>
        private void SfComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            List<RisposteDettaglioAttributo> collection = new List<RisposteDettaglioAttributo>();

            // Passes when the value is exactly a RisposteDettaglioAttributo or is a list with at
            // least one element.
            if (e.Value != null && ((e.Value.GetType() == typeof(RisposteDettaglioAttributo) && (RisposteDettaglioAttributo)e.Value != null) || (e.Value is System.Collections.IList && (e.Value as System.Collections.IList).Count > 0)))
            {
                var list = e.Value as System.Collections.IList;
                if (list != null)
                {
                    // UWP enumerates the value as an IList, while other platforms index it as a
                    // List of object.
                    if (Device.RuntimePlatform == "UWP")
                    {
                        foreach (object item in list)
                        {
                            collection.Add((RisposteDettaglioAttributo)item);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < (e.Value as List<object>).Count; i++)
                        {
                            object item = (e.Value as List<object>)[i];
                            collection.Add((RisposteDettaglioAttributo)item);
                        }
                    }

                    Modello.SelectedListAttributo4 = collection;
                }
                else
                {
                    collection.Add((RisposteDettaglioAttributo)e.Value);
                    Modello.SelectedListAttributo4 = collection;
                }
            }
            else
            {
                Modello.SelectedListAttributo4 = new List<RisposteDettaglioAttributo>();
            }

            // A Dettaglio with entries means an existing detail is being edited, so the update
            // check applies; otherwise the insert check applies. Unlike the entry handlers, this
            // result does not also require available attachments.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaUpdate();
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaInsert();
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

        /// <summary>
        /// Tapping the attach area closes the menu.
        /// </summary>
        private void HandleAttach_Tapped(object sender, EventArgs e)
        {
            HideAttachmentMenu();
        }

        /// <summary>
        /// Executes the update command when Dettaglio has entries and the save command otherwise,
        /// both with the argument "S".
        /// </summary>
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

        /// <summary>
        /// Uses the evidence-specific checks and shows the attachment list only if at least one
        /// attachment is also available.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {         
            {
                if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
                {
                    Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaUpdate() && Modello.AllegatiDisponibili.Count() > 0;
                }
                else
                {
                    Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaInsert() && Modello.AllegatiDisponibili.Count() > 0;
                }
            }
        }


        /// <summary>
        /// Runs on each keystroke and uses the general CheckFormUpdate and CheckFormInsert checks
        /// rather than the evidence ones used on unfocus, again requiring available attachments.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
        }
    }
}
