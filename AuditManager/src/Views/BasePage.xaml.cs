using AuditManager.Controls;
using AuditManager.Enums;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using Plugin.Vibrate;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using AuditManager.Services;
using AuditManager.Shared.Constants;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : CustomToolbarContentPage
    {
        public NetworkService Ns { get; set; }
        public override event EventHandler ToolbarItemAdded;

        public DateTimeOffset StartTime { get; set; }

        public BasePage()
        {
            InitializeComponent();
            Ns = new NetworkService();
            this.On<iOS>().SetUseSafeArea(true);
        }

        public async Task AlertVibrate(AlertModel values)
        {
            // The device vibrates before the alert is awaited, so the buzz starts when the alert
            // appears rather than after it is closed.
            Vibrate(Shared.Constants.Constants.VibrateTime);
            await App.ShowAlert(values);
        }

        /// <summary>
        /// Call a device vibration for the given amount of time
        /// </summary>
        /// <param name="vibrateTime"></param>
        public void Vibrate(TimeSpan vibrateTime)
        {
            CrossVibrate.Current.Vibration(vibrateTime);
        }

        protected virtual void FilterButton_Clicked(object sender, EventArgs e) { }

        protected virtual void OnSearch_Clicked(object sender, EventArgs e) { }

        protected virtual void SaveEvidenzaButton_Clicked(object sender, EventArgs e) { }

        protected void OnToolbarItemAdded()
        {
            this.ToolbarItemAdded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Aggiorna le opzioni del toolbar dell'app di default
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="hideSyncButtons"></param>
        public void RefreshToolbarOptions(BaseViewModel vm, bool hideSyncButtons = false)
        {
            // Everything is rebuilt from scratch on each call, so whatever the view model flags
            // say now fully replaces any earlier toolbar. Each block below adds at most one item,
            // and the visible order comes from Order and Priority rather than from the order of
            // adding.
            ToolbarItems.Clear();
            // The home master and splash view models get an empty toolbar. The check uses the
            // exact runtime type, so a subclass of either view model still gets the full toolbar.
            if (vm.GetType() != typeof(HomePageMasterViewModel) && vm.GetType() != typeof(SplashScreenViewModel))
            {
                //aggiunge il bottone della ricerca se è presente una barra di ricerca
                if (vm.SearchVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_search_big_light.png"),
                        Text = AppResources.StringCerca
                    };
                    toolbarItem.Clicked += OnSearch_Clicked;

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }
                // aggiunge il bottone per andare offline
                if (!Settings.IsSyncing)
                {
                    // The offline toggle is left off detail pages, add-media pages and settings,
                    // and it is hidden while a sync is running. The test uses the exact page type,
                    // so a page derived from one of these still gets the button.
                    if (this.GetType() != typeof(DettaglioPage) &&
                        this.GetType() != typeof(DettaglioConEvidenzaPage) &&
                        this.GetType() != typeof(AddAudioPage) &&
                        this.GetType() != typeof(AddMappaturaPage) &&
                        this.GetType() != typeof(AddPhotoPage) &&
                        this.GetType() != typeof(AddRollPitchPage) &&
                        this.GetType() != typeof(AddVideoPage) &&
                        this.GetType() != typeof(AddEvidenzaPage) &&
                        this.GetType() != typeof(SettingsPage))
                    {
                        //Creo un ToolbarItem e gli setto tutte le sue proprietà
                        var toolbarItem = new ToolbarItem
                        {
                            Priority = 1,
                            Order = ToolbarItemOrder.Primary
                        };
                        // The bindings are resolved against the page's BindingContext, not against
                        // vm. They only work while the page is bound to a view model that exposes
                        // these property names, and a missing name just leaves the item unbound.
                        toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.OfflineCommand)}");
                        toolbarItem.SetBinding(ToolbarItem.IconImageSourceProperty, $"{nameof(vm.ImageOnlineOffline)}");
                        toolbarItem.SetBinding(ToolbarItem.TextProperty, $"{nameof(vm.LabelOnlineOffline)}");

                        //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                        ToolbarItems.Add(toolbarItem);
                    }
                }

                // aggiunge il bottone sync
                if (vm.IsOnline && !Settings.IsSyncing)
                {
                    // This is the same page-type exclusion as the offline button; for bools the
                    // non-short-circuit & gives the same result as &&. The sync button also needs
                    // the view model to be online, so going offline drops it on the next refresh.
                    if (this.GetType() != typeof(DettaglioPage) &
                        this.GetType() != typeof(DettaglioConEvidenzaPage) &
                        this.GetType() != typeof(AddAudioPage) &
                        this.GetType() != typeof(AddMappaturaPage) &
                        this.GetType() != typeof(AddPhotoPage) &
                        this.GetType() != typeof(AddRollPitchPage) &
                        this.GetType() != typeof(AddVideoPage) &
                        this.GetType() != typeof(AddEvidenzaPage) &
                        this.GetType() != typeof(SettingsPage))
                    {
                        //Creo un ToolbarItem e gli setto tutte le sue proprietà
                        var toolbarItem = new ToolbarItem()
                        {
                            Priority = 2,
                            Text = AppResources.StringSyncDB,
                            Order = ToolbarItemOrder.Primary
                        };
                        toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.SyncCommand)}");
                        toolbarItem.SetBinding(ToolbarItem.IconImageSourceProperty, $"{nameof(vm.ImmagineSync)}");

                        //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                        ToolbarItems.Add(toolbarItem);
                    }
                }

                //aggiunge il bottone del filtro se presente una barra del filtro
                if (vm.FilterVisible && this.GetType() != typeof(AuditListPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 3,
                        Text = AppResources.StringFiltro
                    };
                    toolbarItem.SetBinding(ToolbarItem.IconImageSourceProperty, $"{nameof(vm.ImmagineFiltro)}");
                    // A fresh item is created on every refresh, so this handler is attached once
                    // per item and never piles up on a reused item. The handler is the virtual one
                    // that subclasses override.
                    toolbarItem.Clicked += FilterButton_Clicked;

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                ///aggiunge il bottone del filtro se presente una barra del filtro
                if (vm.FilterHomeVisible && this.GetType() == typeof(AuditListPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Order = ToolbarItemOrder.Primary,
                        Priority = 3,
                        Text = AppResources.StringFiltro
                    };
                    toolbarItem.SetBinding(ToolbarItem.IconImageSourceProperty, $"{nameof(vm.ImmagineFiltro)}");
                    toolbarItem.Clicked += FilterButton_Clicked;

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per lo scatto della foto nella pagina AddPhotoPage
                if (vm.TakePhotoButtonVisible && this.GetType() == typeof(AddPhotoPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = 4,
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_azioni_fotoEdit_white.png"),
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.TakePhotoCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone dello switch pagina
                if (this.GetType() == typeof(CategoriePage) && vm.IndicatoriVisibile)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = ((Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet)) ? 4 : 1,
                        Order = ((Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet)) ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.IconImageSourceProperty, $"{nameof(CategorieViewModel.ImmaginePagina)}");
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(CategorieViewModel.SwitchCommand)}");
                    toolbarItem.SetBinding(ToolbarItem.TextProperty, $"{nameof(CategorieViewModel.LabelImmaginePagina)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per visualizzare la lista lavori nel caso in cui la visibilità nel viewmodel sia true
                if (vm.ListaLavoriVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = ((Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet)) ? 4 : 2,
                        Order = ((Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet)) ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary,
                        Text = AppResources.StringListaLavori,
                        IconImageSource = (Device.Idiom == TargetIdiom.Desktop) || (Device.Idiom == TargetIdiom.Tablet) ? FunctionsHelper.SetImageSource("icon_listaLavori_small_light.png") : FunctionsHelper.SetImageSource("icon_listaLavori_small_dark.png")
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.ListaLavoriCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per il dettaglio dell'audit nel caso in cui la visibilità nel viewmodel sia true
                if (vm.DettaglioAuditVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = 0,
                        Text = AppResources.StringDettaglioAudit,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_dettaglio_big_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.DettaglioAuditCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone dell'allegato principale nel caso in cui la visibilità nel viewmodel sia true
                if (vm.AllegatoPrincipaleVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 1,
                        Text = AppResources.StringAllegatoPrincipale,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_allegato_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.AllegatoPrincipaleCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per la lista lavori completa nel caso in cui la visibilità nel viewmodel sia true
                if (vm.ListaLavoriCompletaVisible && this.GetType() == typeof(QuestionarioPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = 3,
                        Text = AppResources.StringListaLavoriCompleta,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_listaLavori_small_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(QuestionarioViewModel.ListaLavoriCompletaCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per le notifiche della lista lavori nel caso in cui la visibilità nel viewmodel sia true
                if (vm.NotificaListaLavoriVisible && Settings.IsDeviceConnected && Settings.IsAppOnline)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem
                    {
                        Priority = 4,
                        Text = AppResources.StringNotificaListaLavori,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_send_small_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.NotificaListaLavoriCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per la completa dell'audit nel caso in cui la visibilità nel viewmodel sia true
                if (vm.CompletaVisible && vm.CompletamentoAudit)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 5,
                        Text = AppResources.StringCompleta,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_completaAudit_small_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.CompletaCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per la stampa nel caso in cui la visibilità nel viewmodel sia true
                if (vm.StampaVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 6,
                        Text = AppResources.StringStampa,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_stampa_small_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.StampaCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per la convalida nel caso in cui la visibilità nel viewmodel sia true
                if (vm.ConvalidaVisible && this.GetType() == typeof(CategoriePage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 7,
                        Text = AppResources.StringConvalida,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_convalida_small_dark.png"),
                        Order = ToolbarItemOrder.Secondary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.ConvalidaCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per il save nella pagina di convalida
                if (this.GetType() == typeof(ConvalidaPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 8,
                        Text = AppResources.StringSalvaConvalida,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_save_big_light.png"),
                        Order = ToolbarItemOrder.Primary
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(ConvalidaViewModel.SaveCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per aggiungere un audit
                if (vm.AddAuditVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Order = ToolbarItemOrder.Secondary,
                        Priority = 8,
                        Text = AppResources.StringAddAudit,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_plus_big_dark.png")
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.AddAuditCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per aggiungere l'evidenza
                if (this.GetType() == typeof(AddEvidenzaPage) && vm.IsEnabled)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 1,
                        Order = ToolbarItemOrder.Primary,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_save_big_light.png")
                    };
                    toolbarItem.Clicked += SaveEvidenzaButton_Clicked;

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                // aggiunge il bottone per eliminare gli audits selezionati (SOLO nella pagina della lista audit)
                if (this.GetType() == typeof(AuditListPage))
                {
                    // The delete command exists only on AuditListViewModel. If the list page has
                    // another view model bound, no delete item is added.
                    var VM = vm as AuditListViewModel;
                    if (VM != null)
                    {
                        // se ci sono degli audit selezionati e la toolbar non contiene ancora l'opzione cancella
                        if (VM.AuditSelezionati.Count() > 0)
                        {
                            // The item is recognised by its localised text, so two items with the
                            // same text would be treated as one.
                            if (this.ToolbarItems.Where(w => w.Text == AppResources.StringCancellaAudit).Count() == 0)
                            {
                                //Creo un ToolbarItem e gli setto tutte le sue proprietà
                                var toolbarItem = new ToolbarItem()
                                {
                                    Order = ToolbarItemOrder.Secondary,
                                    Priority = 99,
                                    Text = AppResources.StringCancellaAudit,
                                    IconImageSource = FunctionsHelper.SetImageSource("icon_trash_dark.png")
                                };

                                // VM and vm are the same object, so this binding still resolves
                                // against the page's BindingContext.
                                toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(VM.DeleteAuditsCommand)}");

                                //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                                ToolbarItems.Add(toolbarItem);
                            }
                        }
                        // se non ci sono degli audit selezionati e la toolbar contiene ancora l'opzione cancella, la rimuovo
                        else if (this.ToolbarItems.Where(w => w.Text == AppResources.StringCancellaAudit).Any())
                        {
                            ToolbarItems.Remove(this.ToolbarItems.Where(w => w.Text == AppResources.StringCancellaAudit).FirstOrDefault());
                        }
                    }
                }

                //aggiunge il bottone per la stampa del QRCode
                if (vm.PrintQrCodeVisible && this.GetType() == typeof(DettaglioPage))
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 9,
                        Order = ToolbarItemOrder.Secondary,
                        Text = AppResources.StringStampaQRCode,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_printQR_big_dark.png")
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.StampaQRCodeCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                //aggiunge il bottone per la lettura del QRCode
                if (vm.ReadQrCodeVisible)
                {
                    //Creo un ToolbarItem e gli setto tutte le sue proprietà
                    var toolbarItem = new ToolbarItem()
                    {
                        Priority = 10,
                        Order = ToolbarItemOrder.Secondary,
                        Text = AppResources.ReadQRCode,
                        IconImageSource = FunctionsHelper.SetImageSource("icon_scanQR_big_dark.png")
                    };
                    toolbarItem.SetBinding(ToolbarItem.CommandProperty, $"{nameof(vm.ReadQRCodeCommand)}");

                    //Aggiungo il toolbarItem alla collezione che mi genera la toolbar dell'app
                    ToolbarItems.Add(toolbarItem);
                }

                // The ToolbarItemAdded event is raised only on iOS, once per full rebuild rather
                // than once per item, so listeners see the finished toolbar.
                if (Device.RuntimePlatform == "iOS")
                {
                    this.OnToolbarItemAdded();
                }
            }
        }

        protected override void OnAppearing()
        {
            // Handlers are registered on every appearance and removed in OnDisappearing. Both
            // steps must stay paired, or a page that appears again would register duplicates and
            // refresh more than once per message.
            MessagingCenter.Subscribe<BaseViewModel>(this, PopUpMessages.PopUpOffline.ToString(), (sender) =>
            {
                // Here the sender's view model is used, not this page's BindingContext, so the
                // toolbar reflects whichever view model sent the offline popup.
                if (this.GetType() != typeof(HomePageMaster))
                    RefreshToolbarOptions(sender);
            });

            // Sync messages may arrive from a background worker. UI changes and list reloads are
            // therefore sent to the main thread.
            MessagingCenter.Subscribe<PeriodicSyncCall, bool>(this, Messages.ToggleSyncButtons.ToString(), (sender, valore) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (this.GetType() != typeof(HomePageMaster))
                        {
                            if (this.BindingContext is BaseViewModel VM)
                            {
                                RefreshToolbarOptions(VM);
                            }

                            // The lists are reloaded only when the message carries true; false
                            // only redraws the toolbar.
                            if (this.BindingContext is AuditListViewModel AuditListVM && valore)
                            {
                                await AuditListVM.RefreshList();
                            }

                            if (this.BindingContext is CategorieViewModel CategorieVM && valore)
                            {
                                await CategorieVM.RefreshList();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await FunctionsHelper.Log("PeriodicSyncCall", ex.Message);
                    }
                });
            });
            // The same message name is also subscribed with a BaseViewModel sender. This one only
            // redraws the toolbar, without reloading lists.
            MessagingCenter.Subscribe<BaseViewModel>(this, Messages.ToggleSyncButtons.ToString(), (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        if (this.GetType() != typeof(HomePageMaster))
                        {
                            if (this.BindingContext is BaseViewModel VM)
                            {
                                RefreshToolbarOptions(VM);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await FunctionsHelper.Log("BaseViewModel", ex.Message);
                    }
                });
            });

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // These unsubscribe calls must match the subscribe calls exactly in sender type,
            // argument type and message name, or the handler stays registered.
            MessagingCenter.Unsubscribe<BaseViewModel>(this, PopUpMessages.PopUpOffline.ToString());
            MessagingCenter.Unsubscribe<PeriodicSyncCall, bool>(this, Messages.ToggleSyncButtons.ToString());
            MessagingCenter.Unsubscribe<BaseViewModel>(this, Messages.ToggleSyncButtons.ToString());
            base.OnDisappearing();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The toolbar is rebuilt as soon as a view model is bound, so the first toolbar does
            // not wait for a message. A context that is not a BaseViewModel leaves the toolbar
            // unchanged.
            if (this.BindingContext is BaseViewModel VM)
            {
                RefreshToolbarOptions(VM);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        public override Color CellBackgroundColor
        {
            get
            {
                // UWP uses the secondary main color for cells, and all other platforms use the app
                // background color.
                if (Device.RuntimePlatform == "UWP")
                    return FunctionsHelper.GetColorFromResource("SecondMainColor");
                return FunctionsHelper.GetColorFromResource("AppBackgroundColor");
            }
        }

        public override Color CellTextColor
        {
            get
            {
                return FunctionsHelper.GetColorFromResource("DarkTextColor");
            }
        }

        public override Color MenuBackgroundColor
        {
            get
            {
                // The menu background follows the same platform rule as the cell background.
                if (Device.RuntimePlatform == "UWP")
                    return FunctionsHelper.GetColorFromResource("SecondMainColor");
                return FunctionsHelper.GetColorFromResource("AppBackgroundColor");
            }
        }

        public override float RowHeight
        {
            get
            {
                return 56;
            }
        }

        public override Color ShadowColor
        {
            get
            {
                return FunctionsHelper.GetColorFromResource("DarkTextColor");
            }
        }

        public override float ShadowOpacity
        {
            get
            {
                return 0.3f;
            }
        }

        public override float ShadowRadius
        {
            get
            {
                return 5;
            }
        }

        public override float ShadowOffsetDimension
        {
            get
            {
                return 5;
            }
        }

        public override float TableWidth
        {
            get
            {
                return 250;
            }
        }
    }
}
