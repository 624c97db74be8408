/*
 * Code-behind for a detail form that lets the user pick coded attributes, answer up to four
 * attribute combo boxes, choose a status and manage attachments, all backed by a
 * DettaglioCodificatoViewModel. OnAppearing subscribes to view-model messages, creates the view
 * model once, sizes panels and lists for the device idiom and orientation, asks the view model to
 * load its data, and only then copies that data into the controls through SetForm. From then on
 * the view model drives the page through MessagingCenter (busy state, alerts, reset, navigation,
 * attachment menu, date picker), while control events push user choices back into it. After each
 * edit the handlers recompute whether the attachment list is visible. OnDisappearing removes every
 * subscription and the orientation handler, and closes the timer started on appearing.
 */
using AuditManager.Controls;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.XForms.ComboBox;
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioCodificatoPage : BasePage
    {
        /// <summary>
        /// View model shared by every handler; it is only assigned when OnAppearing finds no
        /// BindingContext yet.
        /// </summary>
        public DettaglioCodificatoViewModel Modello { get; set; }
        /// <summary>
        /// Navigation data kept from the constructor until OnAppearing hands it to the view model.
        /// </summary>
        private NavigationParameterModel Parametro { get; set; }

        public DettaglioCodificatoPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
            // The attachment list builds each row through LoadDataTemplate, while the attachment
            // menu uses the button template from CreateAttachButtonTemplate.
            listViewAllegati.ItemTemplate = new DataTemplate(LoadDataTemplate);
            listViewAllegatiMenu.ItemTemplate = CreateAttachButtonTemplate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Operation start hides the form and shows the busy indicator; OperationFinished
            // reverses this.
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel , bool>(this, Messages.OperationFinished.ToString(), (sender , test) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                // InitCombobox may have rebuilt the status list (sync).
                comboStati.DataSource = Modello.ListaStati;
                comboStati.SelectedItem = Modello.Stato;
                // When the finished operation reports true, the attachment menu is also closed.
                if (test)
                {
                    HideAttachmentMenu();
                }
            });
            // A reset from the view model restores the combo selections from its now-cleared
            // state.
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel>(this, Messages.Reset.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                SvuotaForm();
            });
            // Two handlers share this message name; MessagingCenter tells them apart by argument
            // type, so an AlertModel payload vibrates and alerts, while a ConfirmModel payload
            // asks the user.
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alert) =>
            {
                await AlertVibrate(alert);
            });
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel, ConfirmModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, obj) =>
            {
                // Confirming clears the form for a new entry; declining pops this page.
                if (await App.ShowConfirmAlert(obj))
                {
                    Modello.SvuotaForm();
                }
                else
                {
                    await TornaIndietro();
                }
            });
            // GoBack pops the page only when its flag is true; false is ignored.
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel, bool>(this, Messages.GoBack.ToString(), async (sender, test) =>
            {
                if (test)
                {
                    await TornaIndietro();
                }
            });
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel>(this, QuestionMessages.AggiungiAllegato.ToString(), (sender) =>
            {
                ShowAttachmentMenu();
            });
            // Seeds the picker with the current expected resolution date, then toggles it, so the
            // same message both opens and closes it.
            MessagingCenter.Subscribe<DettaglioCodificatoViewModel>(this, Messages.OpenPicker.ToString(), (sender) =>
            {
                picker.SelectedItem = Modello.DataPrevistaRisoluzioneAsDate;
                picker.IsOpen = !picker.IsOpen;
            });

            // The view model is created once per page; when the page appears again after a pushed
            // page is popped, the existing model and its state are kept.
            if (BindingContext == null)
            {
                Modello = new DettaglioCodificatoViewModel(Parametro);
                BindingContext = Modello;
            }
            PosizionaTendine();

            // Large screens get a 130-unit-high menu in one horizontal row, phones a 320-unit-high
            // menu laid out as a three-column grid.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
            {
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 130));
                listViewAllegatiMenu.LayoutManager = new LinearLayout();
                listViewAllegatiMenu.Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal;
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegatiMenu, new Rectangle(0, 1, 1, 320));
                listViewAllegatiMenu.LayoutManager = new GridLayout() { SpanCount = 3 };
            }
            // With these flags the bounds (0, 1, 1, 130) mean x = 0 and y = 1 proportional (left
            // edge, bottom of the layout), width 1 proportional (full width) and height 130
            // absolute units.
            AbsoluteLayout.SetLayoutFlags(stackLayoutAllegatiMenu, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.XProportional);

            comboAttributi2.DisplayMemberPath = nameof(RisposteDettaglioAttributo.DescRisposteDettaglioAttributo);
            comboAttributi3.DisplayMemberPath = nameof(RisposteDettaglioAttributo.DescRisposteDettaglioAttributo);
            comboAttributi4.DisplayMemberPath = nameof(RisposteDettaglioAttributo.DescRisposteDettaglioAttributo);
            comboAttributi5.DisplayMemberPath = nameof(RisposteDettaglioAttributo.DescRisposteDettaglioAttributo);

            comboStati.DisplayMemberPath = nameof(ComboboxItem.Name);
            // These view-model calls must run before SetForm, which reads ListaStati, Stato and
            // SelectedAttributi that they prepare.
            Modello.SetVisibilities();
            Modello.InitCombobox();
            Modello.InitRisoluzione();
            Modello.GetAllegati();
            Modello.GeneraBottoniAllegati();
            SetForm();
            var orientation = CrossDeviceOrientation.Current.CurrentOrientation;
            // The first layout passes false, so the list height is not recomputed from the visual
            // container here.
            ChangeOrientation(orientation, false);
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;
            // The value returned here is handed back to DispatcherTimerEnd in OnDisappearing
            // together with the audit id and page name.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            // Each Unsubscribe must match the sender and argument types of its Subscribe in
            // OnAppearing, so both DisplayAlertMessage variants are removed separately.
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel>(this, Messages.OpenPicker.ToString());

            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel, ConfirmModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel, bool>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel>(this, QuestionMessages.AggiungiAllegato.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel, bool>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<DettaglioCodificatoViewModel>(this, Messages.Reset.ToString());

            // The view model gets its own OnDisappearing before the base page and the orientation
            // handler are released.
            Modello.OnDisappearing();
            base.OnDisappearing();
            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "DettaglioCodificatoPage");
        }

        /// <summary>
        /// Places the four attribute panels: on phones panels 2 and 4 fill the top half and 3 and 5
        /// the bottom half; elsewhere 2 and 4 take the left half and 3 and 5 the right half.
        /// </summary>
        private void PosizionaTendine()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // With AbsoluteLayoutFlags.All every value is proportional, so (0, 1, 1, 0.5) is a
                // full-width panel of half height aligned to the bottom.
                AbsoluteLayout.SetLayoutBounds(panelAttributo2, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo2, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo3, new Rectangle(0, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo3, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo4, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo4, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo5, new Rectangle(0, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(panelAttributo5, AbsoluteLayoutFlags.All);
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(panelAttributo2, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo2, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo3, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo3, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo4, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo4, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(panelAttributo5, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(panelAttributo5, AbsoluteLayoutFlags.All);
            }
        }

        /// <summary>
        /// Wires the four attribute combo boxes to the shared selection handler and copies status
        /// and selected attributes from the view model into the controls, then reveals the form.
        /// </summary>
        private void SetForm()
        {
            comboAttributi2.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi3.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi4.SelectionChanged += ComboBox_SelectionChanged;
            comboAttributi5.SelectionChanged += ComboBox_SelectionChanged;

            comboStati.DataSource = Modello.ListaStati;
            comboStati.SelectedItem = Modello.Stato;
            // Preselecting items raises ListViewAttributi_SelectionChanged, which rebuilds
            // SelectedAttributi from the list's own selection.
            foreach (var item in Modello.SelectedAttributi)
            {
                listViewAttributi.SelectedItems.Add(item);
            }
            content.IsVisible = true;
            busyindicator.IsBusy = false;
        }

        /// <summary>
        /// Pushes the view model's current attribute and status values back into the combo boxes
        /// after a reset.
        /// </summary>
        private void SvuotaForm()
        {
            comboAttributi2.SelectedItem = Modello.SelectedAttributo2;
            comboAttributi3.SelectedItem = Modello.SelectedAttributo3;
            comboAttributi4.SelectedItem = Modello.SelectedAttributo4;
            comboAttributi5.SelectedItem = Modello.SelectedAttributo5;
            comboStati.DataSource = Modello.ListaStati;
            comboStati.SelectedItem = Modello.Stato;
        }

        private async System.Threading.Tasks.Task TornaIndietro()
        {
            await Navigation.PopAsync();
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
        /// Sets the attribute grid columns: phones use 2 in portrait and 1 in landscape, other
        /// idioms 5 in portrait and 3 in landscape. Orientations that are neither portrait nor
        /// landscape leave the layout unchanged.
        /// </summary>
        private void ChangeOrientation(DeviceOrientations orientation, bool reloadListView)
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (orientation == DeviceOrientations.Portrait || orientation == DeviceOrientations.PortraitFlipped)
                {
                    listViewAttributi.LayoutManager = new GridLayout() { SpanCount = 2 };
                    listViewAttributi.ItemSpacing = new Thickness(3);
                }
                if (orientation == DeviceOrientations.Landscape || orientation == DeviceOrientations.LandscapeFlipped)
                {
                    listViewAttributi.ItemSpacing = new Thickness(0, 3);
                    listViewAttributi.LayoutManager = new GridLayout() { SpanCount = 1 };
                }
            }
            else
            {
                if (orientation == DeviceOrientations.Portrait || orientation == DeviceOrientations.PortraitFlipped)
                {
                    listViewAttributi.LayoutManager = new GridLayout() { SpanCount = 5 };
                }
                if (orientation == DeviceOrientations.Landscape || orientation == DeviceOrientations.LandscapeFlipped)
                {
                    listViewAttributi.LayoutManager = new GridLayout() { SpanCount = 3 };
                }
            }
            // Only orientation changes ask for a reload, because a new column count changes how
            // many rows the list needs.
            if (reloadListView)
            {
                ReloadListViewHeightRequest();
            }
        }

        /// <summary>
        /// Sizes the attribute list to its full content height by reading the visual container's
        /// TotalExtent property through reflection; the property must exist under that exact name.
        /// </summary>
        private void ReloadListViewHeightRequest()
        {
            VisualContainer visualContainer = SfListViewHelper.GetVisualContainer(listViewAttributi);
            double totalHeight = (double)visualContainer.GetType().GetRuntimeProperties().FirstOrDefault(x => x.Name == "TotalExtent").GetValue(visualContainer);
            listViewAttributi.HeightRequest = totalHeight;
        }

        private void HandleAttach_Tapped(object sender, EventArgs e)
        {
            HideAttachmentMenu();
        }

        /// <summary>
        /// An existing detail is updated, otherwise a new one is saved; both commands receive "S".
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            if(Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.UpdateDetailCommand.Execute("S");
            }
            else
            {
                Modello.SaveDetailCommand.Execute("S");
            }
        }

        /// <summary>
        /// Tapping this layout does the same as Button_Clicked.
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
        /// After an entry loses focus, the attachment list is shown only when the form check passes
        /// (update or insert, depending on whether a detail exists) and at least one attachment is
        /// available.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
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

        /// <summary>
        /// Shared by the four attribute combo boxes: applies the chosen answer's rules, then
        /// refreshes attachment visibility.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                // Selections that are not RisposteDettaglioAttributo, such as a cleared value,
                // skip straight to the visibility refresh.
                if (e.Value is RisposteDettaglioAttributo)
                {
                    // An answer with Ordine 0 does not stay selected; the combo box is cleared.
                    if ((e.Value as RisposteDettaglioAttributo).Ordine == 0)
                    {
                        (sender as SfComboBox).SelectedItem = null;
                    }
                    // A non-null GGRisoluzione moves the resolution date; for example
                    // GGRisoluzione 5 calls UpdateDataRisoluzione(5).
                    if ((e.Value as RisposteDettaglioAttributo).GGRisoluzione != null)
                    {
                        int numerogiorni = (int)(e.Value as RisposteDettaglioAttributo).GGRisoluzione;
                        Modello.UpdateDataRisoluzione(numerogiorni);
                    }
                    // When the status field is shown and the answer's macro-attribute has
                    // ShowPending set, the status list is rebuilt for this answer and rebound to
                    // comboStati.
                    if (Modello.IsVisibleStato)
                    {
                        var risp = e.Value as RisposteDettaglioAttributo;
                        var isShowPending = App.Database.GetRisposteDettaglioMacroAttributo(risp.IdRisposteDettaglioMacroAttributo).ShowPending;
                        if (isShowPending)
                        {
                            Modello.GestStati(risp.IdRisposteDettaglioAttributo);
                            comboStati.DataSource = Modello.ListaStati;
                            comboStati.SelectedItem = Modello.Stato;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception in the steps above is ignored, so this visibility refresh runs after
            // every selection change.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
        }
        /// <summary>
        /// Orientation changes after the page appears always recompute the list height.
        /// </summary>
        private void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            ChangeOrientation(orientationChangedEventArgs.Orientation, true);
        }
        /// <summary>
        /// Cancels the selection when the first added item is not Codificato, so only coded
        /// attributes can be selected.
        /// </summary>
        private void ListViewAttributi_SelectionChanging(object sender, ItemSelectionChangingEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var test = e.AddedItems[0] as RisposteDettaglioAttributoCodificatoXF;
                e.Cancel = !test.Codificato;
            }
        }
        /// <summary>
        /// Copies selection state into each item's IsSelected flag, then rebuilds the view model's
        /// attribute list and NC text from the list's current selection.
        /// </summary>
        private void ListViewAttributi_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            for (var i = 0; i < e.AddedItems.Count; i++)
            {
                var test = e.AddedItems[i] as RisposteDettaglioAttributoCodificatoXF;
                test.IsSelected = true;
            }
            for (var i = 0; i < e.RemovedItems.Count; i++)
            {
                var test = e.RemovedItems[i] as RisposteDettaglioAttributoCodificatoXF;
                test.IsSelected = false;
            }
            // SelectedAttributi and TestoNc are cleared first, so deselecting everything leaves
            // both empty.
            Modello.SelectedAttributi.Clear();
            Modello.TestoNc = string.Empty;
            if (listViewAttributi.SelectedItems.Count > 0)
            {
                foreach (var item in listViewAttributi.SelectedItems)
                {
                    Modello.SelectedAttributi.Add(item as RisposteDettaglioAttributoCodificatoXF);
                }
                // NC text is only filled in when exactly one attribute is selected; with two or
                // more it stays empty.
                if(listViewAttributi.SelectedItems.Count == 1)
                {
                    // Splitting on "|||" with empty entries removed: "A|||B" gives ["A", "B"] and
                    // TestoNc "B"; "A" or "|||A" gives ["A"] and TestoNc is the defect label plus
                    // ": A".
                    var split = Modello.SelectedAttributi.FirstOrDefault().DescRisposteDettaglioAttributo.Split(new[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                    if(split.Length > 1)
                    {
                        Modello.TestoNc = split[1] ?? "";
                    }
                    else
                    {
                        Modello.TestoNc = AppResources.StringDifetto + ": " + split[0];
                    }
                }
            }
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
            // The view model is told to refresh its attribute combo data only after
            // SelectedAttributi has been rebuilt.
            Modello.UpdateTendine();
        }
    }
}
