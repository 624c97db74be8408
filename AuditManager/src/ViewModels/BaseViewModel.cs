/*
 * Base view model for the audit pages, holding the bindable state they share: online/offline
 * labels, the sync icon, button and attachment visibility flags, alert texts, confirm dialogs and
 * filter lists. Every setter stores its value and raises PropertyChanged through
 * OnPropertyChanged, even when the value is unchanged. The constructor subscribes to the
 * MessagingCenter connection and unsynced-elements messages, builds three commands and empty
 * filter lists, and picks the first sync icon. The per-audit visibility flags come from a
 * ViewFunzioniApp row loaded from App.Database and combined with IsEnabled, so IsEnabled must be
 * set before SetVisibilities or SetVisibilitiesAsync runs. SyncDB and SetImmagineSync turn the
 * outcome of a database sync into alerts and the sync icon.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Resx;
using AuditManager.Services;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views.Questionario.Popup;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Shiny;
using Syncfusion.SfBusyIndicator.XForms;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace AuditManager.ViewModels
{
	/// <summary>
	/// Raises PropertyChanged only through OnPropertyChanged, which each property setter calls with
	/// its own name.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		public INavigation _navigation;

		public NetworkService ns = new NetworkService();

		/// <summary>
		/// Starts true, so bound content shows until a caller hides it.
		/// </summary>
		private bool isVisible = true;
		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				this.isVisible = value;
				OnPropertyChanged(nameof(IsVisible));
			}
		}


		private bool isEmpty = false;
		public bool IsEmpty
		{
			get { return isEmpty; }
			set
			{
				isEmpty = value;
				OnPropertyChanged(nameof(IsEmpty));
			}
		}

		private bool isEnabled = true;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		/// <summary>
		/// Starts true, but the three label and icon properties stay null until the setter runs.
		/// The constructor does not set IsOnline; the connection message handler and ToggleOffline
		/// do.
		/// </summary>
		private bool isOnline = true;
		public bool IsOnline
		{
			get { return isOnline; }
			// LabelDataOnlineOffline gets the text of the current state. LabelOnlineOffline and
			// ImageOnlineOffline get the text and icon of the opposite state. For example, value
			// true gives the online data text with the offline label and offline icon.
			set
			{
				isOnline = value;
				OnPropertyChanged(nameof(IsOnline));
				if (value)
				{
					LabelDataOnlineOffline = AppResources.StringOnlineData;
					LabelOnlineOffline = AppResources.StringOffline;
					// SetImageSource's result is cast to FileImageSource. FileImageSource's
					// implicit conversion to string then supplies the file name that the string
					// property stores.
					ImageOnlineOffline = (FileImageSource)FunctionsHelper.SetImageSource("icon_offline_small_light.png");
				}
				else
				{
					LabelDataOnlineOffline = AppResources.StringOfflineData;
					LabelOnlineOffline = AppResources.StringOnline;
					ImageOnlineOffline = (FileImageSource)FunctionsHelper.SetImageSource("icon_online_big_light.png");
				}
			}
		}

		/// <summary>
		/// Computed once at construction from Device.Idiom. It is true on phone, tablet and every
		/// other idiom except Desktop and TV, where it is false.
		/// </summary>
		private bool isVisiblePhone = Device.Idiom != TargetIdiom.Desktop && Device.Idiom != TargetIdiom.TV;
		public bool IsVisiblePhone
		{
			get { return isVisiblePhone; }
			set
			{
				isVisiblePhone = value;
				OnPropertyChanged(nameof(IsVisiblePhone));
			}
		}

		private bool isDirty = false;
		public bool IsDirty
		{
			get { return isDirty; }
			set
			{
				isDirty = value;
				OnPropertyChanged(nameof(IsDirty));
			}
		}

		private string labelDataOnlineOffline;
		public string LabelDataOnlineOffline
		{
			get { return labelDataOnlineOffline; }
			set
			{
				labelDataOnlineOffline = value;
				OnPropertyChanged(nameof(LabelDataOnlineOffline));
			}
		}

		private double heightPopUp;
		public double HeightPopUp
		{
			get { return heightPopUp; }
			set
			{
				heightPopUp = value;
				OnPropertyChanged(nameof(HeightPopUp));
			}
		}

		/// <summary>
		/// Set in DoSetVisibilities from Funzione43, and only when IsEnabled is true.
		/// </summary>
		private bool rispondereQuestionarioEnabled;
		public bool RispondereQuestionarioEnabled
		{
			get { return rispondereQuestionarioEnabled; }
			set
			{
				rispondereQuestionarioEnabled = value;
				OnPropertyChanged(nameof(RispondereQuestionarioEnabled));
			}
		}

		private bool searchVisible;
		public bool SearchVisible
		{
			get { return searchVisible; }
			set
			{
				searchVisible = value;
				OnPropertyChanged(nameof(SearchVisible));
			}
		}

		/// <summary>
		/// DoSetVisibilities always resets this to false.
		/// </summary>
		private bool filterHomeVisible;
		public bool FilterHomeVisible
		{
			get { return filterHomeVisible; }
			set
			{
				filterHomeVisible = value;
				OnPropertyChanged(nameof(FilterHomeVisible));
			}
		}

		private bool filterVisible;
		public bool FilterVisible
		{
			get { return filterVisible; }
			set
			{
				filterVisible = value;
				OnPropertyChanged(nameof(FilterVisible));
			}
		}

		private string immagineFiltro;
		public string ImmagineFiltro
		{
			get { return immagineFiltro; }
			set
			{
				immagineFiltro = value;
				OnPropertyChanged(nameof(ImmagineFiltro));
			}
		}

		private bool addAuditVisible;
		public bool AddAuditVisible
		{
			get { return addAuditVisible; }
			set
			{
				addAuditVisible = value;
				OnPropertyChanged(nameof(AddAuditVisible));
			}
		}

		private bool dettaglioAuditVisible;
		public bool DettaglioAuditVisible
		{
			get { return dettaglioAuditVisible; }
			set
			{
				dettaglioAuditVisible = value;
				OnPropertyChanged(nameof(DettaglioAuditVisible));
			}
		}

		private bool allegatoPrincipaleVisible;
		public bool AllegatoPrincipaleVisible
		{
			get { return allegatoPrincipaleVisible; }
			set
			{
				allegatoPrincipaleVisible = value;
				OnPropertyChanged(nameof(AllegatoPrincipaleVisible));
			}
		}

#region Visibilità pulsanti
		/// <summary>
		/// Set only by the IsOnline setter here, to the label of the state opposite to the current
		/// one.
		/// </summary>
		private string labelOnlineOffline;
		public string LabelOnlineOffline
		{
			get { return labelOnlineOffline; }
			set
			{
				labelOnlineOffline = value;
				OnPropertyChanged(nameof(LabelOnlineOffline));
			}
		}

		private string imageOnlineOffline;
		public string ImageOnlineOffline
		{
			get { return imageOnlineOffline; }
			set
			{
				imageOnlineOffline = value;
				OnPropertyChanged(nameof(ImageOnlineOffline));
			}
		}

		/// <summary>
		/// Holds an image file name. The constructor and SetImmagineSync choose it from the count
		/// of unsynced elements.
		/// </summary>
		private string immagineSync;
		public string ImmagineSync
		{
			get { return immagineSync; }
			set
			{
				immagineSync = value;
				OnPropertyChanged(nameof(ImmagineSync));
			}
		}

		/// <summary>
		/// DoSetVisibilities copies IsEnabled here, without checking any function flag.
		/// </summary>
		private bool completaVisible;
		public bool CompletaVisible
		{
			get { return completaVisible; }
			set
			{
				completaVisible = value;
				OnPropertyChanged(nameof(CompletaVisible));
			}
		}

		private bool stampaVisible;
		public bool StampaVisible
		{
			get { return stampaVisible; }
			set
			{
				stampaVisible = value;
				OnPropertyChanged(nameof(StampaVisible));
			}
		}

		/// <summary>
		/// This flag and ListaLavoriCompletaVisible both start from Funzione5. DoSetVisibilities
		/// then keeps each one only if the audit has at least one detail row.
		/// </summary>
		private bool listaLavoriVisible;
		public bool ListaLavoriVisible
		{
			get { return listaLavoriVisible; }
			set
			{
				listaLavoriVisible = value;
				OnPropertyChanged(nameof(ListaLavoriVisible));
			}
		}

		private bool listaLavoriCompletaVisible;
		public bool ListaLavoriCompletaVisible
		{
			get { return listaLavoriCompletaVisible; }
			set
			{
				listaLavoriCompletaVisible = value;
				OnPropertyChanged(nameof(ListaLavoriCompletaVisible));
			}
		}

		private bool notificaListaLavoriVisible;
		public bool NotificaListaLavoriVisible
		{
			get { return notificaListaLavoriVisible; }
			set
			{
				notificaListaLavoriVisible = value;
				OnPropertyChanged(nameof(NotificaListaLavoriVisible));
			}
		}

		/// <summary>
		/// Needs Funzione39, IsEnabled, and at least one validation signature counted for the
		/// audit.
		/// </summary>
		private bool convalidaVisible;
		public bool ConvalidaVisible
		{
			get { return convalidaVisible; }
			set
			{
				convalidaVisible = value;
				OnPropertyChanged(nameof(ConvalidaVisible));
			}
		}

		private bool moreButtonsVisible;
		public bool MoreButtonsVisible
		{
			get { return moreButtonsVisible; }
			set
			{
				moreButtonsVisible = value;
				OnPropertyChanged(nameof(MoreButtonsVisible));
			}
		}

		private bool readQrCodeVisible;
		public bool ReadQrCodeVisible
		{
			get { return readQrCodeVisible; }
			set
			{
				readQrCodeVisible = value;
				OnPropertyChanged(nameof(ReadQrCodeVisible));
			}
		}

		private bool printQrCodeVisible;
		public bool PrintQrCodeVisible
		{
			get { return printQrCodeVisible; }
			set
			{
				printQrCodeVisible = value;
				OnPropertyChanged(nameof(PrintQrCodeVisible));
			}
		}

		private bool addDomandaVisible;
		public bool AddDomandaVisible
		{
			get { return addDomandaVisible; }
			set
			{
				addDomandaVisible = value;
				OnPropertyChanged(nameof(AddDomandaVisible));
			}
		}

		private bool rispostaMultiplaVisible;
		public bool RispostaMultiplaVisible
		{
			get { return rispostaMultiplaVisible; }
			set
			{
				rispostaMultiplaVisible = value;
				OnPropertyChanged(nameof(RispostaMultiplaVisible));
			}
		}
#endregion

#region VisibilitaFunzioni
		/// <summary>
		/// The flags in this region are written by DoSetVisibilities. Flags that allow editing also
		/// require IsEnabled; flags that only show something do not.
		/// </summary>
		private bool isVisibleRisoluzione;
		public bool IsVisibleRisoluzione
		{
			get { return isVisibleRisoluzione; }
			set
			{
				isVisibleRisoluzione = value;
				OnPropertyChanged(nameof(IsVisibleRisoluzione));
			}
		}

		private bool attributiVisibile;
		public bool AttributiVisibile
		{
			get { return attributiVisibile; }
			set
			{
				attributiVisibile = value;
				OnPropertyChanged(nameof(AttributiVisibile));
			}
		}

		private bool nuovoAuditInCompletamentoVisibile;
		public bool NuovoAuditInCompletamentoVisibile
		{
			get { return nuovoAuditInCompletamentoVisibile; }
			set
			{
				nuovoAuditInCompletamentoVisibile = value;
				OnPropertyChanged(nameof(NuovoAuditInCompletamentoVisibile));
			}
		}

		private bool cancellazioneNCVisibile;
		public bool CancellazioneNCVisibile
		{
			get { return cancellazioneNCVisibile; }
			set
			{
				cancellazioneNCVisibile = value;
				OnPropertyChanged(nameof(CancellazioneNCVisibile));
			}
		}

		private bool indicatoriVisibile;
		public bool IndicatoriVisibile
		{
			get { return indicatoriVisibile; }
			set
			{
				indicatoriVisibile = value;
				OnPropertyChanged(nameof(IndicatoriVisibile));
			}
		}

		private bool completamentoAudit;
		public bool CompletamentoAudit
		{
			get { return completamentoAudit; }
			set
			{
				completamentoAudit = value;
				OnPropertyChanged(nameof(CompletamentoAudit));
			}
		}
		/// <summary>
		/// Flags without the NC suffix are driven by Funzione9 to 17, 30, 31 and 34. The NC
		/// variants below use Funzione18 to 26, 32 and 35.
		/// </summary>
		private bool aggiungiAllegatoVisible;
		public bool AggiungiAllegatoVisible
		{
			get { return aggiungiAllegatoVisible; }
			set
			{
				aggiungiAllegatoVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoVisible));
			}
		}

		private bool aggiungiAllegatoNCVisible;
		public bool AggiungiAllegatoNCVisible
		{
			get { return aggiungiAllegatoNCVisible; }
			set
			{
				aggiungiAllegatoNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoNCVisible));
			}
		}

		/// <summary>
		/// True when either Funzione10 or Funzione34 is positive, and IsEnabled is true.
		/// </summary>
		private bool aggiungiAllegatoFotoVisible;
		public bool AggiungiAllegatoFotoVisible
		{
			get { return aggiungiAllegatoFotoVisible; }
			set
			{
				aggiungiAllegatoFotoVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoFotoVisible));
			}
		}

		private bool aggiungiAllegatoFSVisible;
		public bool AggiungiAllegatoFSVisible
		{
			get { return aggiungiAllegatoFSVisible; }
			set
			{
				aggiungiAllegatoFSVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoFSVisible));
			}
		}

		private bool aggiungiAllegatoDisegnoVisible;
		public bool AggiungiAllegatoDisegnoVisible
		{
			get { return aggiungiAllegatoDisegnoVisible; }
			set
			{
				aggiungiAllegatoDisegnoVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoDisegnoVisible));
			}
		}

		private bool aggiungiAllegatoVideoVisible;
		public bool AggiungiAllegatoVideoVisible
		{
			get { return aggiungiAllegatoVideoVisible; }
			set
			{
				aggiungiAllegatoVideoVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoVideoVisible));
			}
		}

		private bool aggiungiAllegatoAudioVisible;
		public bool AggiungiAllegatoAudioVisible
		{
			get { return aggiungiAllegatoAudioVisible; }
			set
			{
				aggiungiAllegatoAudioVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoAudioVisible));
			}
		}

		private bool aggiungiAllegatoEvidenzaVisible;
		public bool AggiungiAllegatoEvidenzaVisible
		{
			get { return aggiungiAllegatoEvidenzaVisible; }
			set
			{
				aggiungiAllegatoEvidenzaVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoEvidenzaVisible));
			}
		}

		private bool aggiungiAllegatoTabellaVisible;
		public bool AggiungiAllegatoTabellaVisible
		{
			get { return aggiungiAllegatoTabellaVisible; }
			set
			{
				aggiungiAllegatoTabellaVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoTabellaVisible));
			}
		}

		private bool aggiungiAllegatoDocumentiVisible;
		public bool AggiungiAllegatoDocumentiVisible
		{
			get { return aggiungiAllegatoDocumentiVisible; }
			set
			{
				aggiungiAllegatoDocumentiVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoDocumentiVisible));
			}
		}

		/// <summary>
		/// Needs Funzione30, IsEnabled, and at least one map attachment for the audit.
		/// </summary>
		private bool aggiungiAllegatoMappaVisible;
		public bool AggiungiAllegatoMappaVisible
		{
			get { return aggiungiAllegatoMappaVisible; }
			set
			{
				aggiungiAllegatoMappaVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoMappaVisible));
			}
		}

		/// <summary>
		/// A global QR parameter can switch this off after the function check, but it can never
		/// switch it on.
		/// </summary>
		private bool aggiungiAllegatoBarcodeVisible;
		public bool AggiungiAllegatoBarcodeVisible
		{
			get { return aggiungiAllegatoBarcodeVisible; }
			set
			{
				aggiungiAllegatoBarcodeVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoBarcodeVisible));
			}
		}

		private bool takePhotoButtonVisible;
		public bool TakePhotoButtonVisible
		{
			get { return takePhotoButtonVisible; }
			set
			{
				takePhotoButtonVisible = value;
				OnPropertyChanged(nameof(TakePhotoButtonVisible));
			}
		}

		private bool aggiungiAllegatoFotoNCVisible;
		public bool AggiungiAllegatoFotoNCVisible
		{
			get { return aggiungiAllegatoFotoNCVisible; }
			set
			{
				aggiungiAllegatoFotoNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoFotoNCVisible));
			}
		}

		private bool aggiungiAllegatoFSNCVisible;
		public bool AggiungiAllegatoFSNCVisible
		{
			get { return aggiungiAllegatoFSNCVisible; }
			set
			{
				aggiungiAllegatoFSNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoFSNCVisible));
			}
		}

		private bool aggiungiAllegatoDisegnoNCVisible;
		public bool AggiungiAllegatoDisegnoNCVisible
		{
			get { return aggiungiAllegatoDisegnoNCVisible; }
			set
			{
				aggiungiAllegatoDisegnoNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoDisegnoNCVisible));
			}
		}

		private bool aggiungiAllegatoVideoNCVisible;
		public bool AggiungiAllegatoVideoNCVisible
		{
			get { return aggiungiAllegatoVideoNCVisible; }
			set
			{
				aggiungiAllegatoVideoNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoVideoNCVisible));
			}
		}

		private bool aggiungiAllegatoAudioNCVisible;
		public bool AggiungiAllegatoAudioNCVisible
		{
			get { return aggiungiAllegatoAudioNCVisible; }
			set
			{
				aggiungiAllegatoAudioNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoAudioNCVisible));
			}
		}

		private bool aggiungiAllegatoEvidenzaNCVisible;
		public bool AggiungiAllegatoEvidenzaNCVisible
		{
			get { return aggiungiAllegatoEvidenzaNCVisible; }
			set
			{
				aggiungiAllegatoEvidenzaNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoEvidenzaNCVisible));
			}
		}

		private bool aggiungiAllegatoTabellaNCVisible;
		public bool AggiungiAllegatoTabellaNCVisible
		{
			get { return aggiungiAllegatoTabellaNCVisible; }
			set
			{
				aggiungiAllegatoTabellaNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoTabellaNCVisible));
			}
		}

		private bool aggiungiAllegatoDocumentiNCVisible;
		public bool AggiungiAllegatoDocumentiNCVisible
		{
			get { return aggiungiAllegatoDocumentiNCVisible; }
			set
			{
				aggiungiAllegatoDocumentiNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoDocumentiNCVisible));
			}
		}

		private bool aggiungiAllegatoBarcodeNCVisible;
		public bool AggiungiAllegatoBarcodeNCVisible
		{
			get { return aggiungiAllegatoBarcodeNCVisible; }
			set
			{
				aggiungiAllegatoBarcodeNCVisible = value;
				OnPropertyChanged(nameof(AggiungiAllegatoBarcodeNCVisible));
			}
		}
#endregion

#region Alert
		/// <summary>
		/// The alert fields are only stored and notified here. SyncDB and CheckCompletaENaviga show
		/// their alerts through App.ShowAlert instead.
		/// </summary>
		private bool isOpenAlert;
		public bool IsOpenAlert
		{
			get { return isOpenAlert; }
			set
			{
				isOpenAlert = value;
				OnPropertyChanged(nameof(IsOpenAlert));
			}
		}

		private string alertTitle;
		public string AlertTitle
		{
			get { return alertTitle; }
			set
			{
				alertTitle = value;
				OnPropertyChanged(nameof(AlertTitle));
			}
		}
		private string alertText;
		public string AlertText
		{
			get { return alertText; }
			set
			{
				alertText = value;
				OnPropertyChanged(nameof(AlertText));
			}
		}

		private string alertButtonOK;
		public string AlertButtonOK
		{
			get { return alertButtonOK; }
			set
			{
				alertButtonOK = value;
				OnPropertyChanged(nameof(AlertButtonOK));
			}
		}

		private string alertButtonKO;
		public string AlertButtonKO
		{
			get { return alertButtonKO; }
			set
			{
				alertButtonKO = value;
				OnPropertyChanged(nameof(AlertButtonKO));
			}
		}
		#endregion

        #region Confirm
        /// <summary>
        /// Each view model instance builds its own confirm models. Their texts are read from
        /// AppResources when the instance is constructed.
        /// </summary>
        public ConfirmModel ConfermaLogout = new ConfirmModel
        {
            Title = AppResources.LogoutConfirmTitle,
            Description = AppResources.LogoutConfirmDescription,
            OkButton = AppResources.ConfirmButtonText,
            KoButton = AppResources.CancelButtonText
        };
        public ConfirmModel ConfermaCancellazione = new ConfirmModel
        {
            Title = AppResources.StringConfirmDeleteTitle,
            Description = AppResources.StringConfirmDeleteDescription,
            OkButton = AppResources.ConfirmButtonText,
            KoButton = AppResources.CancelButtonText
        };
        public ConfirmModel ConfermaAzzeramento = new ConfirmModel
        {
            Title = AppResources.StringConfirmUndoTitle,
            Description = AppResources.StringConfirmUndoDescription,
            OkButton = AppResources.ConfirmButtonText,
            KoButton = AppResources.CancelButtonText
        };
        #endregion  

        #region Filters
        /// <summary>
        /// Used as the initial FilterHeight and restored every time the filter panel closes.
        /// </summary>
        public const double ConstFilterHeight = 250;

        private bool isOpenFilters;
		public bool IsOpenFilters
		{
			get { return isOpenFilters; }
			set
			{
				isOpenFilters = value;
				OnPropertyChanged(nameof(IsOpenFilters));
				// Closing the filter panel also closes the list panel and restores the default
				// height. Opening it leaves both unchanged.
				if (!value)
				{
					// il filtro è stato chiuso
					// riporto anche i filtri delle liste alla chiusura
					IsOpenFiltersList = value;
					FilterHeight = ConstFilterHeight;
				}
			}
		}

		private bool isOpenFiltersList;
		public bool IsOpenFiltersList
		{
			get { return isOpenFiltersList; }
			set
			{
				isOpenFiltersList = value;
				OnPropertyChanged(nameof(IsOpenFiltersList));
			}
		}

		/// <summary>
		/// The constructor creates empty collections for every filter list except
		/// ListaValoriRisposte, which stays null until it is assigned.
		/// </summary>
		private ObservableCollection<TipiAudit> listaTipiAudit;
		public ObservableCollection<TipiAudit> ListaTipiAudit
		{
			get { return listaTipiAudit; }
			set
			{
				listaTipiAudit = value;
				OnPropertyChanged(nameof(ListaTipiAudit));
			}
		}

		private ObservableCollection<AuditSoggetti> listaSoggetti;
		public ObservableCollection<AuditSoggetti> ListaSoggetti
		{
			get { return listaSoggetti; }
			set
			{
				listaSoggetti = value;
				OnPropertyChanged(nameof(ListaSoggetti));
			}
		}

		private ObservableCollection<Motivazioni> listaMotivazioni;
		public ObservableCollection<Motivazioni> ListaMotivazioni
		{
			get { return listaMotivazioni; }
			set
			{
				listaMotivazioni = value;
				OnPropertyChanged(nameof(ListaMotivazioni));
			}
		}

		private ObservableCollection<ValoriRisposta> listaValoriRisposte;
		public ObservableCollection<ValoriRisposta> ListaValoriRisposte
		{
			get { return listaValoriRisposte; }
			set
			{
				listaValoriRisposte = value;
				OnPropertyChanged(nameof(ListaValoriRisposte));
			}
		}

		private ObservableCollection<StatiDomandeRisposteDettaglio> listaStatiNC;
		public ObservableCollection<StatiDomandeRisposteDettaglio> ListaStatiNC
		{
			get { return listaStatiNC; }
			set
			{
				listaStatiNC = value;
				OnPropertyChanged(nameof(ListaStatiNC));
			}
		}

		private ObservableCollection<RisposteDettaglioAttributoFiltro> listaRisposteDettaglioAttributo1;
		public ObservableCollection<RisposteDettaglioAttributoFiltro> ListaRisposteDettaglioAttributo1
		{
			get { return listaRisposteDettaglioAttributo1; }
			set
			{
				listaRisposteDettaglioAttributo1 = value;
				OnPropertyChanged(nameof(ListaRisposteDettaglioAttributo1));
			}
		}

		private ObservableCollection<RisposteDettaglioAttributoFiltro> listaRisposteDettaglioAttributo2;
		public ObservableCollection<RisposteDettaglioAttributoFiltro> ListaRisposteDettaglioAttributo2
		{
			get { return listaRisposteDettaglioAttributo2; }
			set
			{
				listaRisposteDettaglioAttributo2 = value;
				OnPropertyChanged(nameof(ListaRisposteDettaglioAttributo2));
			}
		}

		private ObservableCollection<RisposteDettaglioAttributoFiltro> listaRisposteDettaglioAttributo3;
		public ObservableCollection<RisposteDettaglioAttributoFiltro> ListaRisposteDettaglioAttributo3
		{
			get { return listaRisposteDettaglioAttributo3; }
			set
			{
				listaRisposteDettaglioAttributo3 = value;
				OnPropertyChanged(nameof(ListaRisposteDettaglioAttributo3));
			}
		}

		private ObservableCollection<RisposteDettaglioAttributoFiltro> listaRisposteDettaglioAttributo4;
		public ObservableCollection<RisposteDettaglioAttributoFiltro> ListaRisposteDettaglioAttributo4
		{
			get { return listaRisposteDettaglioAttributo4; }
			set
			{
				listaRisposteDettaglioAttributo4 = value;
				OnPropertyChanged(nameof(ListaRisposteDettaglioAttributo4));
			}
		}

		private ObservableCollection<RisposteDettaglioAttributoFiltro> listaRisposteDettaglioAttributo5;
		public ObservableCollection<RisposteDettaglioAttributoFiltro> ListaRisposteDettaglioAttributo5
		{
			get { return listaRisposteDettaglioAttributo5; }
			set
			{
				listaRisposteDettaglioAttributo5 = value;
				OnPropertyChanged(nameof(ListaRisposteDettaglioAttributo5));
			}
		}

		private bool isVisibleListTipiAudit;
		public bool IsVisibleListTipiAudit
		{
			get { return isVisibleListTipiAudit; }
			set
			{
				isVisibleListTipiAudit = value;
				OnPropertyChanged(nameof(IsVisibleListTipiAudit));
			}
		}

		private bool isVisibleListSoggetti;
		public bool IsVisibleListSoggetti
		{
			get { return isVisibleListSoggetti; }
			set
			{
				isVisibleListSoggetti = value;
				OnPropertyChanged(nameof(IsVisibleListSoggetti));
			}
		}

		private bool isVisibleListMotivazioni;
		public bool IsVisibleListMotivazioni
		{
			get { return isVisibleListMotivazioni; }
			set
			{
				isVisibleListMotivazioni = value;
				OnPropertyChanged(nameof(IsVisibleListMotivazioni));
			}
		}

		private bool isVisibleListaValoriRisposte;
		public bool IsVisibleListaValoriRisposte
		{
			get { return isVisibleListaValoriRisposte; }
			set
			{
				isVisibleListaValoriRisposte = value;
				OnPropertyChanged(nameof(IsVisibleListaValoriRisposte));
			}
		}

		private bool isVisibleListaStatiNC;
		public bool IsVisibleListaStatiNC
		{
			get { return isVisibleListaStatiNC; }
			set
			{
				isVisibleListaStatiNC = value;
				OnPropertyChanged(nameof(IsVisibleListaStatiNC));
			}
		}

		private bool isVisibleRisposteDettaglioAttributo1;
		public bool IsVisibleRisposteDettaglioAttributo1
		{
			get { return isVisibleRisposteDettaglioAttributo1; }
			set
			{
				isVisibleRisposteDettaglioAttributo1 = value;
				OnPropertyChanged(nameof(IsVisibleRisposteDettaglioAttributo1));
			}
		}

		private bool isVisibleRisposteDettaglioAttributo2;
		public bool IsVisibleRisposteDettaglioAttributo2
		{
			get { return isVisibleRisposteDettaglioAttributo2; }
			set
			{
				isVisibleRisposteDettaglioAttributo2 = value;
				OnPropertyChanged(nameof(IsVisibleRisposteDettaglioAttributo2));
			}
		}

		private bool isVisibleRisposteDettaglioAttributo3;
		public bool IsVisibleRisposteDettaglioAttributo3
		{
			get { return isVisibleRisposteDettaglioAttributo3; }
			set
			{
				isVisibleRisposteDettaglioAttributo3 = value;
				OnPropertyChanged(nameof(IsVisibleRisposteDettaglioAttributo3));
			}
		}

		private bool isVisibleRisposteDettaglioAttributo4;
		public bool IsVisibleRisposteDettaglioAttributo4
		{
			get { return isVisibleRisposteDettaglioAttributo4; }
			set
			{
				isVisibleRisposteDettaglioAttributo4 = value;
				OnPropertyChanged(nameof(IsVisibleRisposteDettaglioAttributo4));
			}
		}

		private bool isVisibleRisposteDettaglioAttributo5;
		public bool IsVisibleRisposteDettaglioAttributo5
		{
			get { return isVisibleRisposteDettaglioAttributo5; }
			set
			{
				isVisibleRisposteDettaglioAttributo5 = value;
				OnPropertyChanged(nameof(IsVisibleRisposteDettaglioAttributo5));
			}
		}

		private string labelFilter;
		public string LabelFilter
		{
			get { return labelFilter; }
			set
			{
				labelFilter = value;
				OnPropertyChanged(nameof(LabelFilter));
			}
		}

		/// <summary>
		/// Starts at ConstFilterHeight (250). The IsOpenFilters setter resets it to that value on
		/// close.
		/// </summary>
		private double filterHeight;
		public double FilterHeight
		{
			get { return filterHeight; }
			set
			{
				filterHeight = value;
				OnPropertyChanged(nameof(FilterHeight));
			}
		}
		#endregion

		public BaseViewModel()
		{
			// Combines the persisted app flag with device connectivity. The write-back below can
			// turn the app flag off but never on. For example, with the flag true and the device
			// disconnected, both become false; after reconnecting, IsOnline stays false until
			// ToggleOffline flips the flag.
			MessagingCenter.Subscribe<App>(this, Messages.ConnectionMessage.ToString(), sender =>
			{
				IsOnline = Settings.IsAppOnline && Settings.IsDeviceConnected;
                Settings.IsAppOnline = (Settings.IsAppOnline) && Settings.IsDeviceConnected;
			});
			// Refreshes the sync icon whenever PeriodicSyncCall reports unsynced elements.
			MessagingCenter.Subscribe<PeriodicSyncCall>(this, Messages.EsistonoElementiNonSincronizzati.ToString(), sender =>
			{
				SetImmagineSync();
			});

			// These three commands can always execute. The other Command properties are not
			// created here and stay null unless they are assigned.
			OfflineCommand = new Command(() => ExecuteOfflineCommand(), () => { return true; });
			AddAuditCommand = new Command(async () => await ExecuteAddAuditCommand(), () => { return true; });
            ReadQRCodeCommand = new Command(async () => await ExecuteReadQRCodeCommand(), () => { return true; });

            ListaTipiAudit = new ObservableCollection<TipiAudit>();
			ListaSoggetti = new ObservableCollection<AuditSoggetti>();
			ListaMotivazioni = new ObservableCollection<Motivazioni>();
			ListaStatiNC = new ObservableCollection<StatiDomandeRisposteDettaglio>();

			ListaRisposteDettaglioAttributo1 = new ObservableCollection<RisposteDettaglioAttributoFiltro>();
			ListaRisposteDettaglioAttributo2 = new ObservableCollection<RisposteDettaglioAttributoFiltro>();
			ListaRisposteDettaglioAttributo3 = new ObservableCollection<RisposteDettaglioAttributoFiltro>();
			ListaRisposteDettaglioAttributo4 = new ObservableCollection<RisposteDettaglioAttributoFiltro>();
			ListaRisposteDettaglioAttributo5 = new ObservableCollection<RisposteDettaglioAttributoFiltro>();

			// Filters start closed at the default height, with the light filter-off image.
			FilterHeight = ConstFilterHeight;
			ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
			// SetImmagineSync queries App.Database, so it runs only once the database exists.
			// Before that, the plain sync icon is used.
			if (Settings.IsDatabaseCreated)
			{
				SetImmagineSync();
			}
			else
			{
				ImmagineSync = FunctionsHelper.SetImageString("icon_sincronizza_big_light.png");
			}
		}

		/// <summary>
		/// Runs FunctionsHelper.SyncDatabase and shows a matching alert for each failure status.
		/// Success, and any status not listed, shows nothing. The sync icon is refreshed on every
		/// outcome, and the response is returned unchanged so callers can branch on Status.
		/// </summary>
		public async Task<ApiResponse<bool>> SyncDB(bool isLogin = false)
		{
            ApiResponse<bool> retValue = await FunctionsHelper.SyncDatabase(isLogin);

			switch (retValue.Status)
			{
				case ApiStatus.Success:
					break;
				case ApiStatus.SyncInProgress:
					await App.ShowAlert(new AlertModel
					{
						Description = AppResources.StringIsSyncing,
						Title = AppResources.StringAlertGenericoTitle,
						OkButton = AppResources.StringButtonOK
					});
					break;
				case ApiStatus.NoConnectivity:
					await App.ShowAlert(new AlertModel
					{
						Description = AppResources.StringNoConnectivity,
						Title = AppResources.StringAlertGenericoTitle,
						OkButton = AppResources.StringButtonOK
					});
					break;
				case ApiStatus.Error:
				// Error and Unauthorised share the same sync-error message.
				case ApiStatus.Unauthorised:
					await App.ShowAlert(new AlertModel
					{
						Description = AppResources.StringErroreSincronizzazione,
						Title = AppResources.StringAlertGenericoTitle,
						OkButton = AppResources.StringButtonOK
					});
					break;
			}

			SetImmagineSync();
			return retValue;
		}

		/// <summary>
		/// Blocking variant. It loads the function row for the audit and applies it through
		/// DoSetVisibilities, just like SetVisibilitiesAsync.
		/// </summary>
		public void SetVisibilities(int idAudit)
		{
			ViewFunzioniApp viewFunzioniApp = App.Database.GetFunzioniApp(idAudit);
			DoSetVisibilities(viewFunzioniApp);
		}

		public async Task SetVisibilitiesAsync(int idAudit)
		{
			ViewFunzioniApp viewFunzioniApp = await App.Database.GetFunzioniAppAsync(idAudit);
			DoSetVisibilities(viewFunzioniApp);
		}

		/// <summary>
		/// Each FunzioneN value counts as enabled when it is greater than zero. Editing actions are
		/// also ANDed with IsEnabled, so a disabled audit hides them while view actions such as
		/// search, filter, detail and print stay visible. A null row from the database makes the
		/// first Funzione read throw NullReferenceException.
		/// </summary>
		void DoSetVisibilities(ViewFunzioniApp viewFunzioniApp)
		{
			FilterHomeVisible = false;
			CompletaVisible = (IsEnabled);
			SearchVisible = viewFunzioniApp.Funzione38 > 0;
			FilterVisible = viewFunzioniApp.Funzione29 > 0;
			AddDomandaVisible = viewFunzioniApp.Funzione7 > 0 && IsEnabled;
			RispostaMultiplaVisible = viewFunzioniApp.Funzione8 > 0 && IsEnabled;
			DettaglioAuditVisible = viewFunzioniApp.Funzione3 > 0;
			StampaVisible = viewFunzioniApp.Funzione4 > 0;
			ListaLavoriVisible = viewFunzioniApp.Funzione5 > 0;
			ListaLavoriCompletaVisible = viewFunzioniApp.Funzione5 > 0;
			NotificaListaLavoriVisible = viewFunzioniApp.Funzione6 > 0;
			ConvalidaVisible = viewFunzioniApp.Funzione39 > 0 && IsEnabled;

			IsVisibleRisoluzione = viewFunzioniApp.Funzione28 > 0;
			AttributiVisibile = viewFunzioniApp.Funzione27 > 0;

			NuovoAuditInCompletamentoVisibile = viewFunzioniApp.Funzione33 > 0 && IsEnabled;

			CompletamentoAudit = viewFunzioniApp.Funzione45 > 0 && IsEnabled;

			AggiungiAllegatoVisible = viewFunzioniApp.Funzione9 > 0 && IsEnabled;
			AggiungiAllegatoFSVisible = viewFunzioniApp.Funzione12 > 0 && IsEnabled;
			AggiungiAllegatoBarcodeVisible = viewFunzioniApp.Funzione31 > 0 && IsEnabled;
			AggiungiAllegatoFotoVisible = (viewFunzioniApp.Funzione10 > 0 || viewFunzioniApp.Funzione34 > 0) && IsEnabled;
			AggiungiAllegatoDisegnoVisible = viewFunzioniApp.Funzione11 > 0 && IsEnabled;
			AggiungiAllegatoVideoVisible = viewFunzioniApp.Funzione13 > 0 && IsEnabled;
			AggiungiAllegatoAudioVisible = viewFunzioniApp.Funzione14 > 0 && IsEnabled;
			AggiungiAllegatoEvidenzaVisible = viewFunzioniApp.Funzione15 > 0 && IsEnabled;
			AggiungiAllegatoTabellaVisible = viewFunzioniApp.Funzione16 > 0 && IsEnabled;
			AggiungiAllegatoDocumentiVisible = viewFunzioniApp.Funzione17 > 0 && IsEnabled;
			AggiungiAllegatoNCVisible = viewFunzioniApp.Funzione18 > 0 && IsEnabled;
			AggiungiAllegatoFSNCVisible = viewFunzioniApp.Funzione21 > 0 && IsEnabled;
			AggiungiAllegatoBarcodeNCVisible = viewFunzioniApp.Funzione32 > 0 && IsEnabled;
			AggiungiAllegatoFotoNCVisible = (viewFunzioniApp.Funzione19 > 0 || viewFunzioniApp.Funzione35 > 0) && IsEnabled;
			AggiungiAllegatoDisegnoNCVisible = viewFunzioniApp.Funzione20 > 0 && IsEnabled;
			AggiungiAllegatoVideoNCVisible = viewFunzioniApp.Funzione22 > 0 && IsEnabled;
			AggiungiAllegatoAudioNCVisible = viewFunzioniApp.Funzione23 > 0 && IsEnabled;
			AggiungiAllegatoEvidenzaNCVisible = viewFunzioniApp.Funzione24 > 0 && IsEnabled;
			AggiungiAllegatoTabellaNCVisible = viewFunzioniApp.Funzione25 > 0 && IsEnabled;
			AggiungiAllegatoDocumentiNCVisible = viewFunzioniApp.Funzione26 > 0 && IsEnabled;

			AggiungiAllegatoMappaVisible = viewFunzioniApp.Funzione30 > 0 && IsEnabled;

			// Both parameters are read from the database on every call. A missing parameter leaves
			// the barcode flags as computed.
			ParametriGlobali reactivateQuestQrCode = App.Database.GetParametroGlobale(Constants.ConstQrQuestion);
			ParametriGlobali reactivateNCQrCode = App.Database.GetParametroGlobale(Constants.ConstQrNc);

			// The parameter is applied only when the flag is already true, so it can only narrow.
			// For example, with Funzione31 = 1, IsEnabled true and a parameter value of false, the
			// barcode button is hidden. If the parameter exists but has no bool value, .Value
			// throws InvalidOperationException.
			if (reactivateQuestQrCode != null)
			{
				if (AggiungiAllegatoBarcodeVisible)
				{
					AggiungiAllegatoBarcodeVisible = reactivateQuestQrCode.ValoreParametroBool.Value;
				}
			}

			if (reactivateNCQrCode != null)
			{
				if (AggiungiAllegatoBarcodeNCVisible)
				{
					AggiungiAllegatoBarcodeNCVisible = reactivateNCQrCode.ValoreParametroBool.Value;
				}
			}

			// Count checks run only for flags that are still true, which avoids database queries
			// for hidden buttons. ContaDettagliAudit can be queried up to three times in one call.
			if (ListaLavoriVisible)
			{
				ListaLavoriVisible = App.Database.ContaDettagliAudit(viewFunzioniApp.IdAudit) > 0;
			}

			if (ListaLavoriCompletaVisible)
			{
				ListaLavoriCompletaVisible = App.Database.ContaDettagliAudit(viewFunzioniApp.IdAudit) > 0;
			}

			if (NotificaListaLavoriVisible)
			{
				NotificaListaLavoriVisible = App.Database.ContaDettagliAudit(viewFunzioniApp.IdAudit) > 0 && IsEnabled;
			}

			if (ConvalidaVisible)
			{
				ConvalidaVisible = App.Database.ContaFirmeConvalidaAudit(viewFunzioniApp.IdAudit) > 0 && IsEnabled;
			}

			if (AggiungiAllegatoMappaVisible)
			{
				AggiungiAllegatoMappaVisible = App.Database.ContaListaAllegatiMappe(viewFunzioniApp.IdAudit) > 0 && IsEnabled;
			}

			// Depends only on whether a main attachment exists, regardless of function flags or
			// IsEnabled.
			AllegatoPrincipaleVisible = App.Database.GetAllegatoPrincipale(viewFunzioniApp.IdAudit) != null;
			CancellazioneNCVisibile = viewFunzioniApp.Funzione42 > 0 && IsEnabled;

			RispondereQuestionarioEnabled = viewFunzioniApp.Funzione43 > 0 && IsEnabled;
			IndicatoriVisibile = viewFunzioniApp.Funzione44 > 0;
		}

		/// <summary>
		/// Empty hook for derived view models to override.
		/// </summary>
		public virtual void OnAppearing() { }

		/// <summary>
		/// Removes both subscriptions made in the constructor. OnAppearing does not restore them.
		/// An override that skips base.OnDisappearing keeps receiving those messages.
		/// </summary>
		public virtual void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<App>(this, Messages.ConnectionMessage.ToString());
			MessagingCenter.Unsubscribe<PeriodicSyncCall>(this, Messages.EsistonoElementiNonSincronizzati.ToString());
		}

		/// <summary>
		/// Flips the persisted flag without checking device connectivity, so IsOnline can become
		/// true while the device is disconnected. PopUpOffline is then sent with this view model as
		/// the sender.
		/// </summary>
		public void ToggleOffline()
		{
			Settings.IsAppOnline = !Settings.IsAppOnline;
			IsOnline = Settings.IsAppOnline;
			SetImmagineSync();
			MessagingCenter.Send(this, PopUpMessages.PopUpOffline.ToString());
		}

		/// <summary>
		/// ToggleSyncButtons is sent before and after the task, so subscribers toggle twice and end
		/// where they began. The second message is sent only if the task completes without
		/// throwing. The task's ApiResponse is discarded.
		/// </summary>
		public async Task ToggleSync(Func<Task<ApiResponse<bool>>> taskToExecute)
		{
			MessagingCenter.Send(this, Messages.ToggleSyncButtons.ToString());

			await taskToExecute();

			MessagingCenter.Send(this, Messages.ToggleSyncButtons.ToString());
		}

		/// <summary>
		/// Returns the count of unsynced elements it used. For example, 3 unsynced on Android gives
		/// the colored no-sync icon and on other platforms the light one, returning 3 either way. A
		/// count of 0 gives the plain sync icon.
		/// </summary>
		public int SetImmagineSync()
		{
			int elementiNonSincronizzati = App.Database.ContaElementiNonSincronizzati();
			if (elementiNonSincronizzati > 0)
			{
				if (Device.RuntimePlatform == Xamarin.Forms.Device.Android)
				{
					ImmagineSync = FunctionsHelper.SetImageString("icon_nosinc_big_colored.png");
				}
				else
				{
					ImmagineSync = FunctionsHelper.SetImageString("icon_nosinc_big_light.png");
				}
			}
			else
			{
				ImmagineSync = FunctionsHelper.SetImageString("icon_sincronizza_big_light.png");
			}
			return elementiNonSincronizzati;
		}

		/// <summary>
		/// A missing parameter, or one whose value is false or null, skips the answer check and
		/// allows completion. Only when the parameter is true does VerificaRisposteAudit decide.
		/// </summary>
		public async Task CheckCompletaENaviga(int idAudit, NavigationParameterModel parametro)
		{ 
			// controllo se ci sono domande di risposta con valore di risposta a null
			ParametriGlobali ParChkChiusuraAudit = await App.Database.GetParametroGlobaleAsync(Constants.ConstChkChiusuraAudit);
			bool continua = true;
			if (ParChkChiusuraAudit != null)
			{
				// Comparing the nullable bool to true treats null as false without throwing.
				if (ParChkChiusuraAudit.ValoreParametroBool == true)
				{
					continua = App.Database.VerificaRisposteAudit(idAudit);
				}
			}

			if (continua)
			{
				await FunctionsHelper.Log(nameof(CheckCompletaENaviga));
				// Completion is not performed here. The parameter is handed to whoever subscribes
				// to the CompletaAudit navigation message, after a log entry is written.
				MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.CompletaAudit.ToString(), parametro);
			}
			else
			{
				await App.ShowAlert(new AlertModel
				{
					Description = AppResources.StringMessaggioAuditDaCompletare,
					Title = AppResources.StringAlertGenericoTitle,
					OkButton = AppResources.StringButtonOK
				});
			}
		}

		/// <summary>
		/// Sets item.Immagine from the attachment type, whether the file was downloaded, and the
		/// string from GetImmagine. The type comparisons are exact and case-sensitive, and a null
		/// TipoAllegato throws on Equals.
		/// </summary>
		public void GetImmagineAllegato(AuditAllegatiRisposta item)
		{
			string immagine = item.GetImmagine();
			// Non ha risposta - carico l'icona dal file system se è un'immagine, altrimenti l'icona standard per tipo allegato
			if (!item.TipoAllegato.Equals("Photo") && !item.TipoAllegato.Equals("Drawing") && !item.TipoAllegato.Equals("Rollpitch"))
			{
				// Names starting with "icon" are bundled icons converted by SetImageString. Any
				// other string is used as it is.
				if (immagine.StartsWith("icon"))
				{
					item.Immagine = FunctionsHelper.SetImageString(immagine);
				}
				else
				{
					item.Immagine = immagine;
				}
			}
			else
			{
				// Le icone prese da dll vanno trasformate in immagini in modo diverso
				if (item.Scaricato)
				{
					// se è stato scaricato carico l'immagine
					item.Immagine = item.PathAllegato;
				}
				else
				{
					// se non è scaricato carico l'icona
					if (immagine.StartsWith("icon"))
					{
						item.Immagine = FunctionsHelper.SetImageString(immagine);
					}
					else
					{
						item.Immagine = immagine;
					}
				}
			}
		}

		/// <summary>
		/// Only OfflineCommand, AddAuditCommand and ReadQRCodeCommand are created in the
		/// constructor.
		/// </summary>
		public Command SearchCommand { get; set; }
		public Command OfflineCommand { get; set; }
		public Command SyncCommand { get; set; }
		public Command<string> OpenFiltersCommand { get; set; }
		public Command<string> ToggleFilterListCommand { get; set; }
		public Command<object> NavigateCommand { get; set; }
		public Command AddAuditCommand { get; set; }
		public Command DettaglioAuditCommand { get; set; }
		public Command AllegatoPrincipaleCommand { get; set; }
		public Command CompletaCommand { get; set; }
		public Command StampaQRCodeCommand { get; set; }
        public Command ReadQRCodeCommand { get; set; }
		public Command ListaLavoriCommand { get; set; }
		public Command NotificaListaLavoriCommand { get; set; }
		public Command ConvalidaCommand { get; set; }
		public Command StampaCommand { get; set; }
		public Command RispostaMultiplaCommand { get; set; }
		public Command TakePhotoCommand { get; set; }

		/// <summary>
		/// As async void, its caller cannot await it or observe its exceptions. ToggleOffline runs
		/// only after the log call completes.
		/// </summary>
		public async void ExecuteOfflineCommand()
		{
			await FunctionsHelper.Log(nameof(this.ExecuteOfflineCommand));
			ToggleOffline();
		}

		public async Task ExecuteAddAuditCommand()
		{
			await FunctionsHelper.Log(nameof(this.ExecuteAddAuditCommand));
        }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills the name when none is given, but every setter in this class
		/// passes nameof explicitly.
		/// </summary>
		public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Pushes a new QR reader popup onto the Rg.Plugins.Popup stack each time the command runs.
		/// </summary>
		private async Task ExecuteReadQRCodeCommand()
		{
			PopupReadQRCodePage popupQRCode = new PopupReadQRCodePage();
			await PopupNavigation.Instance.PushAsync(popupQRCode);
		}
	}
}
