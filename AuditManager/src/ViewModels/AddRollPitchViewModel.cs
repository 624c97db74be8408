/*
 * Runs a roll-and-pitch recording page for one audit answer. It writes a configuration file,
 * passes it to the platform IDocumentViewer service, counts down on a 100 ms UI timer, and then
 * reads the result file from the config folder into readings. Init sets the paths, the readiness
 * flags and the counters, and must run before any recording; the constructor, reset and a finished
 * calibration all call it, and CancellaFile clears the output files around it. A calibration run
 * only stores a tare row for the process. A measurement run averages roll and pitch, compares the
 * means with the audit's four thresholds and fills the printable strings. Saving stores the
 * readings, then creates, updates or closes nonconformity details when the process foresees them,
 * records the answer and attaches the chosen file.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class AddRollPitchViewModel : BaseViewModel
	{
		#region Variabili
		/// <summary>
		/// Audit context copied from the navigation parameter in the constructor. Categoria and
		/// Domanda are cast to Categorie and Domande for the page title and SetVisibilities.
		/// </summary>
		private Audit audit;
		private AuditChecklist checklist;
		private AuditCategorie categoria;
		private AuditDomandeRisposte domanda;
		private AuditRisposteDettaglio[] dettaglio;
		private Processi processo;
		private string pageTitle;
		private string tempoRegistrazione;
		private string frequenzaRegistrazione;
		private string portaRegistrazione;
		/// <summary>
		/// Extra seconds added to the countdown after the nominal recording time. The constructor
		/// sets it to 90% of the process recording time, so a 10 s recording gets a 9 s delay and a
		/// countdown that starts at 19.
		/// </summary>
		private decimal MinDelaySeconds;
		// variabili per rilevatore rollpitch
		private float valoreMedioRoll = 0;
		/// <summary>
		/// Means of the last recording. Init resets them, FinalizzaRisultati computes them, and
		/// InsertNc and ExecuteSaveCommand reuse them when the user saves.
		/// </summary>
		private float valoreMedioPitch = 0;
		/// <summary>
		/// Start of the current measurement, reset by ExecuteRegistraCommand. It is stamped on
		/// every reading, on new or modified nonconformity details and on the answer date.
		/// </summary>
		private DateTime StartRec = DateTime.Now;
		private string fileConfigPath; // File all'interno del quale verranno salvate le impostazioni necessarie all'angolometro (porta COM, frequenza e durata della prova)
		private string fileRegistrazionePath; // File con risultati RollPitch
		private string fileErrorePath; // File nel caso in cui non funzioni
		/// <summary>
		/// Further output files in the config folder; this class only deletes them in CancellaFile.
		/// </summary>
		private string fileSenzaMedie;
		private string filePrimaPassata;
		private string filePercentuali;
		/// <summary>
		/// Readings parsed from the result file; a new collection is created at each Init and each
		/// measurement start.
		/// </summary>
		private ObservableCollection<AuditDatiRollPitch> listaRegistrazioni;
		private ObservableCollection<AuditDomandeRisposte> domandeToShow;

		/// <summary>
		/// Elapsed time of the running timer: milliseconds grows by 100 per tick and carries into
		/// seconds at 1000.
		/// </summary>
		private int milliseconds;
		private int seconds;
		/// <summary>
		/// Remaining countdown: nominal time plus MinDelaySeconds minus whole elapsed seconds.
		/// </summary>
		private decimal tempoRimanenteDec;
		/// <summary>
		/// Counts CheckFileExistance calls since Init. From the third call on, the wait ends even
		/// if no file exists.
		/// </summary>
		private int contaLetturaDati = 0;
		/// <summary>
		/// View state flags. Init and ClearScreen reset them, the timers and FinalizzaRisultati
		/// move them forward.
		/// </summary>
		private bool isRecording;
		private bool isError;
		/// <summary>
		/// True when the process has no usable tare or a recalibration was asked for; while true,
		/// IsReady stays false.
		/// </summary>
		private bool daCalibrare;
		private bool isProcessing;
		private bool isReady;
		private bool isFinished;
		private bool showCommands;
		/// <summary>
		/// True when any of the four audit thresholds is missing; this also keeps IsReady false.
		/// </summary>
		private bool isErrorSoglia;
		/// <summary>
		/// Out-of-range results of the last recording, one flag per axis and one combined. They
		/// decide which nonconformities ExecuteSaveCommand creates or closes.
		/// </summary>
		private bool ncDaCreare;
		private bool ncDaCreareRoll;
		private bool ncDaCrearePitch;
        private string tempoRimanente;
		private string secondi;
		private string millisecondi;
		// variabili per stampa
		private string rollMax;
		private string rollMin;
		private string rollMedio;
		private string pitchMax;
		private string pitchMin;
		private string pitchMedio;
		/// <summary>
		/// Printable strings built in FinalizzaRisultati by putting localized labels before the
		/// formatted values.
		/// </summary>
		private string stampaMotivazione;
		private string stampaSoggetto;
		private string stampaNrAudit;
		private string stampaRollAccettato;
		private string stampaPitchAccettato;
		private string stampaRollMax;
		private string stampaRollMin;
		private string stampaRollMedio;
		private string stampaPitchMax;
		private string stampaPitchMin;
		private string stampaPitchMedio;
		private string stampaDataOra;

		/// <summary>
		/// Text colours for the two means: dark before a recording, then red or green depending on
		/// the out-of-range flags.
		/// </summary>
		private Color coloreRollMedio;
		private Color colorePitchMedio;

		#endregion

		/// <summary>
		/// Whole navigation parameter, kept because SaveFile, SaveFileDomanda and the help popup
		/// read from it.
		/// </summary>
		private NavigationParameterModel Parametro { get; set; }

		public Audit Audit
        {
            get { return audit; }
            set { audit = value; OnPropertyChanged("Audit"); }
        }

        public AuditChecklist Checklist
        {
            get { return checklist; }
            set { checklist = value; OnPropertyChanged("Checklist"); }
        }

        public AuditCategorie Categoria
        {
            get { return categoria; }
            set { categoria = value; OnPropertyChanged("Categoria"); }
        }

        public AuditDomandeRisposte Domanda
        {
            get { return domanda; }
            set { domanda = value; OnPropertyChanged("Domanda"); }
        }

        public AuditRisposteDettaglio[] Dettaglio
        {
            get { return dettaglio; }
            set { dettaglio = value; OnPropertyChanged("Dettaglio"); }
        }

        public Processi Processo
        {
            get { return processo; }
            set { processo = value; OnPropertyChanged("Processo"); }
        }

        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; OnPropertyChanged("PageTitle"); }
        }

        public string TempoRegistrazione
        {
            get { return tempoRegistrazione; }
            set { tempoRegistrazione = value; OnPropertyChanged("TempoRegistrazione"); }
        }

        public string FrequenzaRegistrazione
        {
            get { return frequenzaRegistrazione; }
            set { frequenzaRegistrazione = value; OnPropertyChanged("FrequenzaRegistrazione"); }
        }

        public string PortaRegistrazione
        {
            get { return portaRegistrazione; }
            set { portaRegistrazione = value; OnPropertyChanged("PortaRegistrazione"); }
        }

		/// <summary>
		/// Tare row of the process, loaded in Init. FinalizzaRisultati copies Tara1 into TaraPitch
		/// and Tara2 into TaraRoll of every reading.
		/// </summary>
		private TareProcessi TareProcessi { get; set; }
		/// <summary>
		/// Global parameter holding the port name; when it is absent, Init uses COM1.
		/// </summary>
		private ParametriGlobali ParametroPorta { get; set; }

		public ObservableCollection<AuditDatiRollPitch> ListaRegistrazioni
		{
			get { return listaRegistrazioni; }
			set { listaRegistrazioni = value; OnPropertyChanged("ListaRegistrazioni"); }
		}

		public ObservableCollection<AuditDomandeRisposte> DomandeToShow
		{
			get { return domandeToShow; }
			set { domandeToShow = value; OnPropertyChanged("DomandeToShow"); }
		}

		public bool IsRecording
		{
			get { return isRecording; }
			set { isRecording = value; OnPropertyChanged("IsRecording"); }
		}

		public bool IsError
		{
			get { return isError; }
			set { isError = value; OnPropertyChanged("IsError"); }
		}

		public bool DaCalibrare
		{
			get { return daCalibrare; }
			set { daCalibrare = value; OnPropertyChanged("DaCalibrare"); }
		}

		public bool IsProcessing
		{
			get { return isProcessing; }
			set { isProcessing = value; OnPropertyChanged("IsProcessing"); }
		}

		public bool IsReady
		{
			get { return isReady; }
			set
			{
				isReady = value;
				OnPropertyChanged("IsReady");
			}
		}

		public bool IsFinished
		{
			get { return isFinished; }
			set
			{
				isFinished = value;
				OnPropertyChanged("IsFinished");
			}
		}

		public bool ShowCommands
		{
			get { return showCommands; }
			set { showCommands = value; OnPropertyChanged("ShowCommands"); }
		}

		public bool IsErrorSoglia
		{
			get { return isErrorSoglia; }
			set { isErrorSoglia = value; OnPropertyChanged("IsErrorSoglia"); }
		}

		public bool NcDaCreare
		{
			get { return ncDaCreare; }
			set { ncDaCreare = value; OnPropertyChanged("NcDaCreare"); }
		}

		public bool NcDaCreareRoll
		{
			get { return ncDaCreareRoll; }
			set { ncDaCreareRoll = value; OnPropertyChanged("NcDaCreareRoll"); }
		}

		public bool NcDaCrearePitch
		{
			get { return ncDaCrearePitch; }
			set { ncDaCrearePitch = value; OnPropertyChanged("NcDaCrearePitch"); }
		}

		public string TempoRimanente
        {
            get { return tempoRimanente; }
            set { tempoRimanente = value; OnPropertyChanged("TempoRimanente"); }
        }


		public string Secondi
		{
			get { return secondi; }
			set { secondi = value; OnPropertyChanged("Secondi"); }
		}

		public string Millisecondi
		{
			get { return millisecondi; }
			set { millisecondi = value; OnPropertyChanged("Millisecondi"); }
		}

        #region Proprietà di stampa

        public string RollMax
        {
            get { return rollMax; }
            set { rollMax = value; OnPropertyChanged("RollMax"); }
        }

        public string RollMin
        {
            get { return rollMin; }
            set { rollMin = value; OnPropertyChanged("RollMin"); }
        }

        public string RollMedio
        {
            get { return rollMedio; }
            set { rollMedio = value; OnPropertyChanged("RollMedio"); }
        }

        public string PitchMax
        {
            get { return pitchMax; }
            set { pitchMax = value; OnPropertyChanged("PitchMax"); }
        }

        public string PitchMin
        {
            get { return pitchMin; }
            set { pitchMin = value; OnPropertyChanged("PitchMin"); }
        }

        public string PitchMedio
        {
            get { return pitchMedio; }
            set { pitchMedio = value; OnPropertyChanged("PitchMedio"); }
        }


		public string StampaMotivazione
        {
            get { return stampaMotivazione; }
            set { stampaMotivazione = value; OnPropertyChanged("StampaMotivazione"); }
        }

        public string StampaSoggetto
        {
            get { return stampaSoggetto; }
            set { stampaSoggetto = value; OnPropertyChanged("StampaSoggetto"); }
        }

        public string StampaNrAudit
        {
            get { return stampaNrAudit; }
            set { stampaNrAudit = value; OnPropertyChanged("StampaNrAudit"); }
        }

		public string StampaRollAccettato
		{
			get { return stampaRollAccettato; }
			set { stampaRollAccettato = value; OnPropertyChanged("StampaRollAccettato"); }
		}

		public string StampaPitchAccettato
		{
			get { return stampaPitchAccettato; }
			set { stampaPitchAccettato = value; OnPropertyChanged("StampaPitchAccettato"); }
		}

		public string StampaRollMax
		{
			get { return stampaRollMax; }
			set { stampaRollMax = value; OnPropertyChanged("StampaRollMax"); }
		}

		public string StampaRollMin
		{
			get { return stampaRollMin; }
			set { stampaRollMin = value; OnPropertyChanged("StampaRollMin"); }
		}

		public string StampaRollMedio
		{
			get { return stampaRollMedio; }
			set { stampaRollMedio = value; OnPropertyChanged("StampaRollMedio"); }
		}

		public string StampaPitchMax
		{
			get { return stampaPitchMax; }
			set { stampaPitchMax = value; OnPropertyChanged("StampaPitchMax"); }
		}

		public string StampaPitchMin
		{
			get { return stampaPitchMin; }
			set { stampaPitchMin = value; OnPropertyChanged("StampaPitchMin"); }
		}

		public string StampaPitchMedio
		{
			get { return stampaPitchMedio; }
			set { stampaPitchMedio = value; OnPropertyChanged("StampaPitchMedio"); }
		}

		public string StampaDataOra
        {
            get { return stampaDataOra; }
            set { stampaDataOra = value; OnPropertyChanged("StampaDataOra"); }
        }

		public Color ColoreRollMedio
		{
			get { return coloreRollMedio; }
			set { coloreRollMedio = value; OnPropertyChanged("ColoreRollMedio"); }
		}

		public Color ColorePitchMedio
		{
			get { return colorePitchMedio; }
			set { colorePitchMedio = value; OnPropertyChanged("ColorePitchMedio"); }
		}

		#endregion

		/// <summary>
		/// The string argument is the path of a file to attach. A null or empty path saves without
		/// an attachment.
		/// </summary>
		public Command<string> SaveCommand { get; set; }

		public Command ResetCommand { get; set; }

		public Command ShowHelpCommand { get; set; }

		/// <summary>
		/// An argument of "R" forces DaCalibrare before the calibration run starts.
		/// </summary>
		public Command<string> SetTaraCommand { get; set; }

		public Command RegistraCommand { get; set; }

		#region Costruttore
		
		/// <summary>
		/// Copies the navigation context, builds the title, wires the commands and derives the
		/// delay from the process. It then runs Init and deletes the output files, so a result file
		/// from an earlier run is not taken as the new one.
		/// </summary>
		public AddRollPitchViewModel(NavigationParameterModel parametro)
		{
			// Assegnazione valori stringa
			pageTitle = string.Empty;
			tempoRegistrazione = string.Empty;
			frequenzaRegistrazione = string.Empty;
			portaRegistrazione = string.Empty;
			fileConfigPath = string.Empty;
			fileRegistrazionePath = string.Empty;
			fileErrorePath = string.Empty;
			fileSenzaMedie = string.Empty;
			filePrimaPassata = string.Empty;
			filePercentuali = string.Empty;
			tempoRimanente = string.Empty;
			secondi = string.Empty;
			millisecondi = string.Empty;
			rollMax = string.Empty;
			rollMin = string.Empty;
			rollMedio = string.Empty;
			pitchMax = string.Empty;
			pitchMin = string.Empty;
			pitchMedio = string.Empty;
			stampaMotivazione = string.Empty;
			stampaSoggetto = string.Empty;
			stampaNrAudit = string.Empty;
			stampaRollAccettato = string.Empty;
			stampaPitchAccettato = string.Empty;
			stampaRollMax = string.Empty;
			stampaRollMin = string.Empty;
			stampaRollMedio = string.Empty;
			stampaPitchMax = string.Empty;
			stampaPitchMin = string.Empty;
			stampaPitchMedio = string.Empty;
			stampaDataOra = string.Empty;
            MinDelaySeconds = 1;

            IsVisible = true;

			IsOnline = Settings.IsAppOnline;
            Parametro = parametro;
			Audit = parametro.Audit;
			Checklist = parametro.Checklist;
			Categoria = parametro.Categoria;
			Domanda = parametro.Domanda;
			Dettaglio = parametro.Dettaglio;
			Processo = parametro.Processo;

			// Title is "category - question", plus " - " and the navigation title when a detail
			// was passed in.
			PageTitle = ((Categorie)Categoria).DescCategoria + " - " + ((Domande)Domanda).Testo;

			if(Dettaglio != null && Dettaglio.Count() > 0)
			{
				PageTitle += " - " + parametro.Titolo;
			}

			// Each command wraps an async Execute method; the returned task is awaited inside the
			// lambda only.
			SaveCommand = new Command<string>(async (string s) => await ExecuteSaveCommand(s));
			ResetCommand = new Command(async () => await ExecuteResetCommand());
			ShowHelpCommand = new Command(async () => await ExecuteShowHelpCommand());
			SetTaraCommand = new Command<string>(async (string s) => await ExecuteSetTaraCommand(s));
			RegistraCommand = new Command(async () => await ExecuteRegistraCommand());

			// Processo.TempoRegistrazione must have a value, since .Value throws otherwise. For
			// example, 10 gives a delay of 9 and a label of "10.00 (delay 9.00)".
			MinDelaySeconds = Processo.TempoRegistrazione.Value * 0.9m;
			TempoRegistrazione = Processo.TempoRegistrazione.Value.ToString("0.00") + " (delay " + MinDelaySeconds.ToString("0.00") + ")";
			FrequenzaRegistrazione = Processo.FrequenzaRegistrazione.Value.ToString();
			NcDaCreare = false;
			NcDaCreareRoll = false;
			NcDaCrearePitch = false;

			ColoreRollMedio = FunctionsHelper.GetColorFromResource("DarkTextColor");
			ColorePitchMedio = FunctionsHelper.GetColorFromResource("DarkTextColor");

			// Visibility first, then Init resolves the paths that CancellaFile needs; this order
			// matters because the file paths are empty until Init runs.
			SetVisibilities();

			Init();
			CancellaFile();
		}

		#endregion

		#region Funzioni

		/// <summary>
		/// Editing is allowed only while the audit state is below Concluso and the category is not
		/// read-only. All other toolbar items end up hidden, including DettaglioAuditVisible, which
		/// is set twice and ends false.
		/// </summary>
		public void SetVisibilities()
		{
			IsEnabled = Audit.IdStato < (int)EnumStatiAudit.Concluso && !((Categorie)Categoria).Readonly;
			AllegatoPrincipaleVisible = true;
			DettaglioAuditVisible = true;
			AddAuditVisible = false;
			SearchVisible = false;
			FilterVisible = false;
			AddDomandaVisible = false;
			RispostaMultiplaVisible = false;
			DettaglioAuditVisible = false;
			StampaVisible = false;
			ListaLavoriVisible = false;
			NotificaListaLavoriVisible = false;
			ConvalidaVisible = false;
			AggiungiAllegatoVisible = false;
			AggiungiAllegatoFSVisible = false;
			AggiungiAllegatoBarcodeVisible = false;
			AggiungiAllegatoFotoVisible = false;
			AggiungiAllegatoDisegnoVisible = false;
			AggiungiAllegatoVideoVisible = false;
			AggiungiAllegatoAudioVisible = false;
			AggiungiAllegatoEvidenzaVisible = false;
			AggiungiAllegatoTabellaVisible = false;
			AggiungiAllegatoDocumentiVisible = false;
			AggiungiAllegatoMappaVisible = false;
			CompletaVisible = false;
			TakePhotoButtonVisible = false;
		}

		/// <summary>
		/// Puts the page back into its pre-recording state. forzaTaratura true requires calibration
		/// even when a complete tare row exists.
		/// </summary>
		public void Init(bool forzaTaratura = false)
		{
			fileErrorePath = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName, Constants.ErrorFileName);
			fileRegistrazionePath = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName, Constants.OutputFileNameDef);
			fileSenzaMedie = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName, Constants.OutputFileNameSenzaMedie);
			filePrimaPassata = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName, Constants.OutputFileNamePrimaPassata);
			filePercentuali = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName, Constants.OutputFileNamePerc);

            // Each threshold goes through ?.ToString(), so a null value gives null and counts as
            // missing. Any missing threshold blocks recording.
            IsErrorSoglia = string.IsNullOrEmpty(Audit.SogliaDx?.ToString()) || string.IsNullOrEmpty(Audit.SogliaSx?.ToString()) || string.IsNullOrEmpty(Audit.SogliaPoppa?.ToString()) || string.IsNullOrEmpty(Audit.SogliaPrua?.ToString());

            ListaRegistrazioni = new ObservableCollection<AuditDatiRollPitch>();
			Secondi = "00";
			Millisecondi = "00";
			contaLetturaDati = 0;
			// With a 10 s recording and a 9 s delay, the display starts at "19.00".
			tempoRimanenteDec = Processo.TempoRegistrazione.Value + MinDelaySeconds;
			TempoRimanente = tempoRimanenteDec.ToString("0.00");

			// se non c'è già una registrazione e non sono state impostate le tare allora è da calibrare
			TareProcessi = App.Database.GetTaraProcesso(Processo.IdProcesso);
			ParametroPorta = App.Database.GetParametroGlobale(Constants.ConstPortaAngolometro);
			// Calibration is needed when no tare row exists, when Tara1 or Tara2 is null, or when
			// it is forced.
			if (TareProcessi != null && !forzaTaratura)
                DaCalibrare = TareProcessi.Tara1 == null || TareProcessi.Tara2 == null;
            else
                DaCalibrare = true;

            // Recording is offered only when calibration is done and all thresholds are present.
            IsReady = !DaCalibrare && !IsErrorSoglia;
			IsError = false;
			IsRecording = false;
			IsProcessing = false;
			IsFinished = false;
			if (ParametroPorta != null)
				PortaRegistrazione = ParametroPorta.ValoreParametroString;
			else
				PortaRegistrazione = "COM1";

			valoreMedioRoll = 0;
			valoreMedioPitch = 0;
		}

		#endregion

		/// <summary>
		/// Mostra messaggio quando si verifica un errore
		/// </summary>
		private void ShowError()
		{
			IsError = true;
			// Disabling editing blocks saving, while the command area stays visible after the
			// error.
			IsEnabled = false;
			ShowCommands = true;
		}

		/// <summary>
		/// Runs once each time a measurement countdown expires. It returns true when the error file
		/// or the result file exists, or from the third call since Init on. For example, with no
		/// files the first two expiries restart the countdown, and the third goes on to
		/// FinalizzaRisultati, which then shows the error.
		/// </summary>
		private bool CheckFileExistance()
		{
			var erroreExists = File.Exists(fileErrorePath);
			var registrazioneExists = File.Exists(fileRegistrazionePath);
			// A volte prima della creazione del file soluzione "tampone", se arriva prima resetta in position 0
			contaLetturaDati += 1;
			if (erroreExists || registrazioneExists || contaLetturaDati >= 3)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Restarts the countdown from full length without stopping the timer. Setting IsRecording
		/// true here makes the timer callback return true, so it keeps ticking. The restarted value
		/// is written into TempoRegistrazione.
		/// </summary>
		private void AzzeraTimer()
		{
			IsRecording = true;
			IsProcessing = false;
			milliseconds = 0;
			seconds = 0;
			Secondi = "00";
			Millisecondi = "00";
			tempoRimanenteDec = Processo.TempoRegistrazione.Value + MinDelaySeconds - milliseconds;
            TempoRegistrazione = tempoRimanenteDec.ToString("0.00");
		}

        /// <summary>
        /// Opens the config file through the IDocumentViewer service, then starts a 100 ms timer.
        /// isTara picks the calibration branch, which only stores tares, or the measurement branch,
        /// which reads results.
        /// </summary>
        private async Task LanciaRegistrazione(string path, bool isTara = false, string s = null)
        {
            await DependencyService.Get<IDocumentViewer>().ShowDocumentFile(path);
            if (isTara)
            {
				// TARATURA
                DaCalibrare = false;
                IsRecording = true;
                IsReady = false;
                IsProcessing = false;
                milliseconds = 0;
                seconds = 0;
                Secondi = "00";
                Millisecondi = "00";

                // Device.StartTimer calls the callback on every tick for as long as it returns
                // true.
                Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
                {
					// Per il tempo di registrazione
					milliseconds = milliseconds + 100;
					// Display formatting: 300 ms shows as "300". Below, seconds get a leading zero
					// under 10, so 7 shows as "07".
					if (milliseconds.ToString().Length == 1)
						Millisecondi = string.Format("0{0}", milliseconds);
					else
						Millisecondi = string.Format("{0}", milliseconds);

					// At 1000 ms one second is carried and the millisecond display goes back to
					// "00".
					if (milliseconds == 1000)
					{
						seconds = seconds + 1;
						milliseconds = 0;
						if (seconds.ToString().Length == 1)
							Secondi = string.Format("0{0}", seconds);
						else
							Secondi = string.Format("{0}", seconds);
						Millisecondi = "00";
					}

                    // Only whole seconds count. With 10 s and a 9 s delay the display reads 19.00,
                    // 18.00 and so on, and recording ends when 20 seconds have passed and the
                    // value turns negative. IsProcessing turns true once the remaining time is
                    // below the delay, that is after 11 seconds.
                    tempoRimanenteDec = Processo.TempoRegistrazione.Value + MinDelaySeconds - seconds;
                    TempoRimanente = tempoRimanenteDec.ToString("0.00");
                    IsRecording = !(tempoRimanenteDec < 0);
                    IsProcessing = tempoRimanenteDec < MinDelaySeconds;

                    // Se il tempo è scaduto salva il risultato
                    if (!IsRecording)
                    {
                        // Calibration finishes on a separate task. If the error file exists, it
                        // shows the error. Otherwise it inserts a tare row with both tares set to
                        // 1, stores the port under parameter 998, and on a non-negative insert
                        // result runs Init again, which then finds the tare and makes the page
                        // ready.
                        Task.Factory.StartNew(async () =>
                        {
							var e = 1;
                            if (File.Exists(fileErrorePath))
                            {
                                ShowError();
                            }
                            else
                            {
                                TareProcessi = new TareProcessi
                                {
                                    IdProcesso = Processo.IdProcesso,
                                    Tara1 = e,
                                    Tara2 = e
                                };
                                var test = App.Database.InsertTareProcessi(TareProcessi);

                                await App.Database.UpdateParametroAsync<string>(998, Constants.ConstPortaAngolometro, PortaRegistrazione);
								if (test >= 0)
								{
                                    Init();
								}
                            }
                        });
                    }

                    // Returning false stops the timer.
                    return IsRecording;
                });
            }
            else
            {
                #region Timer

                // A fresh collection, so readings from an earlier run do not mix with the new
                // ones.
                ListaRegistrazioni = new ObservableCollection<AuditDatiRollPitch>();

                //Timer Registrazione
                IsRecording = true;
                IsReady = false;
                IsProcessing = false;
                milliseconds = 0;
                seconds = 0;
                Secondi = "00";
                Millisecondi = "00";

                Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
                {
					// Per il tempo di registrazione
					milliseconds = milliseconds + 100;
					if (milliseconds.ToString().Length == 1)
						Millisecondi = string.Format("0{0}", milliseconds);
					else
						Millisecondi = string.Format("{0}", milliseconds);

					if (milliseconds == 1000)
					{
						seconds = seconds + 1;
						milliseconds = 0;
						if (seconds.ToString().Length == 1)
							Secondi = string.Format("0{0}", seconds);
						else
							Secondi = string.Format("{0}", seconds);
						Millisecondi = "00";
					}

                    tempoRimanenteDec = Processo.TempoRegistrazione.Value + MinDelaySeconds - seconds;
                    TempoRimanente = tempoRimanenteDec.ToString("0.00");
                    IsRecording = !(tempoRimanenteDec < 0);
                    IsProcessing = tempoRimanenteDec < MinDelaySeconds;

                    // Se il tempo è scaduto salva il risultato
                    if (!IsRecording)
                    {
                        // If the files are not there yet, the countdown restarts instead of
                        // finalizing.
                        if (CheckFileExistance())
                        {
                            FinalizzaRisultati();
                        }
						else
						{
							AzzeraTimer();
                        }
					}

					return IsRecording;
				});

                #endregion
            }
        }

		/// <summary>
		/// Called without awaiting from the timer callback. An error file, or a missing result
		/// file, shows the error. A non-empty result is parsed into readings that replace the
		/// stored ones for the answer; then the means, threshold flags and printable strings are
		/// computed.
		/// </summary>
		private async void FinalizzaRisultati()
		{
			#region CONSUMO
			// CONSUMO
			var erroreExists = File.Exists(fileErrorePath);
			var registrazioneExists = File.Exists(fileRegistrazionePath);
			var datiPresenti = false;
			// The error file wins even when a result file exists too.
			if (erroreExists || !registrazioneExists)
            {
                ShowError();
            }
            else
            {
                string[] listaDati = System.IO.File.ReadAllLines(fileRegistrazionePath);
                datiPresenti = listaDati.Length > 0;

                if (datiPresenti)
                {
					// salvataggio in database delle letture nel dettaglio
					decimal delta = 0;
					foreach (var lettura in listaDati)
					{

						// Roll Pitch Time Counter
						var valori = lettura.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						// The third field is taken as milliseconds since the previous line, so
						// Secondi is cumulative. Fields of 100, 100 and 120 give 0.1, 0.2 and
						// 0.32.
						delta += decimal.Parse(valori[2].Trim()) / 1000; // Tengo conto della velocità parziale dovuta al timer
						// Roll and pitch come in hundredths: a line "-152 37 100" becomes roll
						// -1.52 and pitch 0.37 at 0.1 s. A line with fewer than three fields
						// throws.
						var dato = new AuditDatiRollPitch
						{
							IdAudit = Audit.IdAudit,
							IdRispostaGuid = Domanda.IdRispostaGuid,
							Attivo = true,
							DataCreazione = StartRec,
							Secondi = (double)delta,
							ValoreRoll = float.Parse(valori[0].Trim()) / 100, // Converte il valore in gradi
							ValorePitch = float.Parse(valori[1].Trim()) / 100, // Converte il valore in gradi
							Sincronizzato = true,
							DataSincronizzato = null,
							TaraPitch = (double)TareProcessi.Tara1,
							TaraRoll = (double)TareProcessi.Tara2,
							Memorizzato = false
						};
						// When the page was opened on a detail, every reading is also linked to
						// the first detail.
						if (Dettaglio != null && Dettaglio.Count() > 0)
							dato.IdRispostaDettaglioGuid = Dettaglio[0].IdRispostaDettaglioGuid;
						ListaRegistrazioni.Add(dato);
					}
					// The readings stored earlier for the same answer, and the same first detail
					// if there is one, are deleted first, so only the latest recording remains.
					if (Dettaglio != null && Dettaglio.Count() > 0)
                    	await App.Database.DeleteAuditDatiRollPitch(Audit.IdAudit, Domanda.IdRispostaGuid, Dettaglio[0]?.IdRispostaDettaglioGuid);
                    else
						await App.Database.DeleteAuditDatiRollPitch(Audit.IdAudit, Domanda.IdRispostaGuid);
					if (ListaRegistrazioni.Count > 0)
						await App.Database.InsertAuditDatiRollPitch(ListaRegistrazioni.ToList());

					// IdDomanda is a comma-separated list of question ids: "12, 15" gives 12 and
					// 15. Ids without an answer in this audit are skipped, and a non-numeric entry
					// makes int.Parse throw.
					System.Collections.Generic.List<string> IdDomande = Processo.IdDomanda.Split(new char[] { ',' }).ToList();
					System.Collections.Generic.List<AuditDomandeRisposte> domande = new System.Collections.Generic.List<AuditDomandeRisposte>();
					foreach (var dom in IdDomande)
					{
						var temp = App.Database.GetAuditDomandaByIdDomanda(Audit.IdAudit, int.Parse(dom.Trim()));
						if (temp != null)
							domande.Add(temp);
					}
					DomandeToShow = new ObservableCollection<AuditDomandeRisposte>(domande);
					var tipiAuditDescr = string.Empty;
					var motiviDescr = string.Empty;

					var soggetto = await App.Database.GetAuditSoggettiByAuditAsync(Audit.IdAudit);
					await App.Database.GetAuditChecklistByAuditAsync(Audit.IdAudit);

					var tipiAudit = await App.Database.GetAuditTipiAuditAsync(Audit.IdAudit);
					// Descriptions are joined with " / ", so types A and B give "A / B"; the
					// reasons below are joined the same way.
					foreach (var ta in tipiAudit)
					{
						if (string.IsNullOrEmpty(tipiAuditDescr))
							tipiAuditDescr = ta.DesTipoAudit;
						else
							tipiAuditDescr += " / " + ta.DesTipoAudit;
					}

					var motivi = App.Database.GetAuditMotivi(Audit.IdAudit);
					foreach (var m in motivi)
					{
						if (string.IsNullOrEmpty(motiviDescr))
							motiviDescr = m.DescMotivazione;
						else
							motiviDescr += " / " + m.DescMotivazione;
					}


					#region Calcolo medie

					if (ListaRegistrazioni.Count > 0)
					{
						IsEnabled = true;
						// Plain arithmetic mean: roll values 1.0, 2.0 and 3.0 give 2.00.
						valoreMedioRoll = ListaRegistrazioni.Sum(u => u.ValoreRoll) / ListaRegistrazioni.Count;
						valoreMedioPitch = ListaRegistrazioni.Sum(u => u.ValorePitch) / ListaRegistrazioni.Count;

						// The limits are inclusive. With SogliaSx -2 and SogliaDx 2, a mean of
						// 2.00 flags roll and 1.99 does not. A null threshold makes the lifted
						// comparison false.
						NcDaCreareRoll = valoreMedioRoll <= Audit.SogliaSx || valoreMedioRoll >= Audit.SogliaDx;
						// Pitch is out of range the same way, at or beyond the stern (negative) or
						// bow threshold.
						NcDaCrearePitch = valoreMedioPitch <= Audit.SogliaPoppa || valoreMedioPitch >= Audit.SogliaPrua;

						// One out-of-range axis is enough for the combined flag.
						NcDaCreare = NcDaCreareRoll || NcDaCrearePitch;

						StampaMotivazione = motiviDescr;
						// The subject line is "description - serial number" taken from the audit
						// subject.
						StampaSoggetto = 
							((Soggetti)soggetto).DescSoggetto + " - " + ((Soggetti)soggetto).Matricola;
						StampaNrAudit = Audit.CodAudit;


						RollMax = ListaRegistrazioni.Max(u => u.ValoreRoll).ToString("0.00");
						RollMin = ListaRegistrazioni.Min(u => u.ValoreRoll).ToString("0.00");
						RollMedio = valoreMedioRoll.ToString("0.00");
						PitchMax = ListaRegistrazioni.Max(u => u.ValorePitch).ToString("0.00");
						PitchMin = ListaRegistrazioni.Min(u => u.ValorePitch).ToString("0.00");
						PitchMedio = valoreMedioPitch.ToString("0.00");
						// The accepted roll range prints as "localized SX label: SogliaSx -
						// localized DX label: SogliaDx"; the pitch line below adds its own label
						// first.
						StampaRollAccettato = string.Format("{0}: {1} - {2}: {3}",
                            AppResources.StringSX,
                            Audit.SogliaSx,
                            AppResources.StringDX,
                            Audit.SogliaDx);
						StampaRollMax = AppResources.StringRollPitchStampaMax + " " + RollMax;
						StampaRollMin = AppResources.StringRollPitchStampaMin + " " + RollMin;
						StampaRollMedio = AppResources.StringRollPitchStampaMedio + " " + RollMedio;
						StampaPitchAccettato = string.Format("{0} {1}: {2} - {3}: {4}",
                            AppResources.StringRollPitchStampaPitchAccettato,
                            AppResources.StringPoppa,
                            Audit.SogliaPoppa,
                            AppResources.StringPrua,
                            Audit.SogliaPrua);
						StampaPitchMax = AppResources.StringRollPitchStampaMax + " " + PitchMax;
						StampaPitchMin = AppResources.StringRollPitchStampaMin + " " + PitchMin;
						StampaPitchMedio = AppResources.StringRollPitchStampaMedio + " " + PitchMedio;

						// Red marks an out-of-range mean and green an accepted one.
						ColoreRollMedio = NcDaCreareRoll ? FunctionsHelper.GetColorFromResource("RedColor") : FunctionsHelper.GetColorFromResource("GreenColor");
						ColorePitchMedio = NcDaCrearePitch ? FunctionsHelper.GetColorFromResource("RedColor") : FunctionsHelper.GetColorFromResource("GreenColor");

						StampaDataOra = DateTime.Now.ToString(Constants.DateTimeFormatFull);
					}
					else
					{
						IsEnabled = false;
					}

					#endregion

					// Shows the results and commands even when the list is empty, in which case
					// IsEnabled is false.
					IsFinished = true;
					ShowCommands = true;
				}
				else
				{
					// An empty result file: no await comes before this call on this path, so it
					// runs before the timer callback returns. Its IsRecording true then keeps the
					// timer ticking for another countdown.
					AzzeraTimer();
					IsEnabled = false;
				}
			}

			// Files are deleted only after a successful read. On the error path they stay until a
			// reset or OnDisappearing calls CancellaFile.
			if (datiPresenti)
			{
				CancellaFile();
				await App.Database.UpdateParametroAsync<string>(998, Constants.ConstPortaAngolometro, PortaRegistrazione);
			}
			#endregion
		}

		/// <summary>
		/// Deletes each output file that exists; the config file is not among them. An exception
		/// skips the remaining deletions and is swallowed.
		/// </summary>
		private void CancellaFile()
		{
            try
			{
				if (File.Exists(fileErrorePath))
				{
					File.Delete(fileErrorePath);
				}
				if (File.Exists(fileSenzaMedie))
				{
					File.Delete(fileSenzaMedie);
				}
				if (File.Exists(filePrimaPassata))
				{
					File.Delete(filePrimaPassata);
				}
				if (File.Exists(filePercentuali))
				{
					File.Delete(filePercentuali);
				}
				if (File.Exists(fileRegistrazionePath))
				{
					File.Delete(fileRegistrazionePath);
				}
			}
			catch (Exception e)
			{
				//Assicura che se da errore in fase di cancellazione non perde l'utente nell'app
			}
		}

		/// <summary>
		/// Clears all state flags before a new run. Unlike Init, it does not reset counters or
		/// paths.
		/// </summary>
		private void ClearScreen()
		{
			IsError = false;
			IsRecording = false;
			IsReady = false;
			IsProcessing = false;
			IsFinished = false;
			ShowCommands = false;
		}

		/// <summary>
		/// Copies the file to a new Rollpitch attachment path of the audit, overwriting any file
		/// there. It then registers the copy for the given answer with no details.
		/// </summary>
		private async Task SaveFileDomanda(string path, AuditDomandeRisposte domanda)
		{
			var destPath = AttachHelper.SetAttachFullPath(
												 Parametro.Audit.IdAudit,
												 EnumTipoAllegato.Rollpitch,
												 string.Empty);
			File.Copy(path, destPath, true);
			await AttachHelper.SaveAttachFile(destPath, EnumTipoAllegato.Rollpitch, Parametro.Audit.IdAudit, domanda.IdRispostaGuid, null);
		}

		/// <summary>
		/// Same as SaveFileDomanda, but the attachment goes to the navigation answer and the given
		/// details. Null links it to the answer only.
		/// </summary>
		private async Task SaveFile(string path, AuditRisposteDettaglio[] dettagli)
        {
            var destPath = AttachHelper.SetAttachFullPath(
                                                 Parametro.Audit.IdAudit,
                                                 EnumTipoAllegato.Rollpitch,
                                                 string.Empty);
            File.Copy(path, destPath, true);
            await AttachHelper.SaveAttachFile(destPath, EnumTipoAllegato.Rollpitch, Parametro.Audit.IdAudit, Parametro.Domanda.IdRispostaGuid, dettagli);
        }

        /// <summary>
        /// Builds and stores a new detail with IdStatoNC 1 for the answer. PrimarioOSecondario 1
        /// picks the primary roll text or the stern pitch text; any other value picks the secondary
        /// or bow text. Callers in this class pass one axis flag at a time, so TypeRP is "R" or
        /// "P".
        /// </summary>
        private async Task<AuditRisposteDettaglio> InsertNc(Audit audit, AuditDomandeRisposte dom, int PrimarioOSecondario, bool NcDaCreareRoll,  bool NcDaCrearePitch)
		{
			// Corrispondente NC
			var dettaglio = new AuditRisposteDettaglio
			{
				IdAudit = audit.IdAudit,
				IdRispostaGuid = dom.IdRispostaGuid,
				DataRisposta = StartRec,
				IdStatoNC = 1,
				Nota = string.Empty,
				DataModifica = null,
				IdUtenteModifica = null,
				DataPrevistaRisoluzione = null,
				Sincronizzato = false,
				Attivo = true,
				DataCreazione = DateTime.Now,
				DataSincronizzato = null
			};
			var temp = string.Empty;
			var temp2 = string.Empty;
			if (NcDaCreareRoll)
			{
				if(PrimarioOSecondario == 1)
					temp = Processo.TestoNCPrimario;
				else
					temp = Processo.TestoNCSecondario;
				// The mean is appended with full float formatting, not "0.00", for example "Text:
				// -2.5".
				temp = temp + ": " + valoreMedioRoll.ToString();
				dettaglio.TypeRP = "R";
            }
			if (NcDaCrearePitch)
            {
				if(PrimarioOSecondario == 1)
					temp2 = Processo.TestoNCPoppa;
				else
					temp2 = Processo.TestoNCPrua;
                temp2 = temp2 + ": " + valoreMedioPitch.ToString();
                dettaglio.TypeRP = "P";
			}
			// Trim removes the joining space when only one of the two texts is set.
			dettaglio.Testo = (temp + " " + temp2).Trim();
		
            // Each attribute that is set and not zero is resolved into its macro-attribute and
            // attribute ids. Otherwise both ids are cleared.
            if ((Processo.Attributo1 ?? 0) != 0)
            {
                var indLocal = App.Database.GetRisposteDettaglioAttributo(Processo.Attributo1.Value);
                dettaglio.IdRisposteDettaglioMacroAttributo1 = indLocal.IdRisposteDettaglioMacroAttributo;
                dettaglio.IdRisposteDettaglioAttributo1 = indLocal.IdRisposteDettaglioAttributo;
            }
            else
            {
                dettaglio.IdRisposteDettaglioMacroAttributo1 = null;
                dettaglio.IdRisposteDettaglioAttributo1 = null;
            }
            if ((Processo.Attributo2 ?? 0) != 0)
            {
                var indLocal = App.Database.GetRisposteDettaglioAttributo(Processo.Attributo2.Value);
                dettaglio.IdRisposteDettaglioMacroAttributo2 = indLocal.IdRisposteDettaglioMacroAttributo;
                dettaglio.IdRisposteDettaglioAttributo2 = indLocal.IdRisposteDettaglioAttributo;
            }
            else
            {
                dettaglio.IdRisposteDettaglioMacroAttributo2 = null;
                dettaglio.IdRisposteDettaglioAttributo2 = null;
            }

            if ((Processo.Attributo3 ?? 0) != 0)
            {
                var indLocal = App.Database.GetRisposteDettaglioAttributo(Processo.Attributo3.Value);
                dettaglio.IdRisposteDettaglioMacroAttributo3 = indLocal.IdRisposteDettaglioMacroAttributo;
                dettaglio.IdRisposteDettaglioAttributo3 = indLocal.IdRisposteDettaglioAttributo;
            }
            else
            {
                dettaglio.IdRisposteDettaglioMacroAttributo3 = null;
                dettaglio.IdRisposteDettaglioAttributo3 = null;
            }

            if ((Processo.Attributo4 ?? 0) != 0)
            {
                var indLocal = App.Database.GetRisposteDettaglioAttributo(Processo.Attributo4.Value);
                dettaglio.IdRisposteDettaglioMacroAttributo4 = indLocal.IdRisposteDettaglioMacroAttributo;
                dettaglio.IdRisposteDettaglioAttributo4 = indLocal.IdRisposteDettaglioAttributo;
            }
            else
            {
                dettaglio.IdRisposteDettaglioMacroAttributo4 = null;
                dettaglio.IdRisposteDettaglioAttributo4 = null;
            }

            if ((Processo.Attributo5 ?? 0) != 0)
            {
                var indLocal = App.Database.GetRisposteDettaglioAttributo(Processo.Attributo5.Value);
                dettaglio.IdRisposteDettaglioMacroAttributo5 = indLocal.IdRisposteDettaglioMacroAttributo;
                dettaglio.IdRisposteDettaglioAttributo5 = indLocal.IdRisposteDettaglioAttributo;
            }
            else
            {
                dettaglio.IdRisposteDettaglioMacroAttributo5 = null;
                dettaglio.IdRisposteDettaglioAttributo5 = null;
            }

            // Id 0 and a fresh Guid mark the detail as new. After the insert, DuplicazioneHelper
            // is given the new detail with the tag "INS_DETT".
            dettaglio.IdRispostaDettaglio = 0;
            dettaglio.IdRispostaDettaglioGuid = Guid.NewGuid();
            await App.Database.InsertAuditRispostaDettaglio(dettaglio);

            await DuplicazioneHelper.CercaDettagliDaDuplicare(dettaglio.IdAudit, dettaglio.IdRispostaDettaglioGuid, dettaglio.IdRispostaGuid, "INS_DETT");

            return dettaglio;
        }

        /// <summary>
        /// Removes the output files when the page goes away, so the next visit starts without old
        /// results.
        /// </summary>
        public override void OnDisappearing()
		{
			CancellaFile();
		}


        #region Comandi

        /// <summary>
        /// Marks the readings as stored, then handles nonconformities as the process requires,
        /// updates the answer and audit state, and attaches the file. It goes back only when the
        /// required nonconformity details were resolved; otherwise it re-enables the page.
        /// </summary>
        private async Task ExecuteSaveCommand(string filePath)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            IsEnabled = false;

            await FunctionsHelper.Log("ExecuteSaveCommand");

            var insertOk = true;

            // Slot 0 holds the roll detail Guid and slot 1 the pitch detail Guid. They decide
            // which details get the attachment and whether the save counts as done.
            Guid?[] arrIdDettRisp = new Guid?[2];

            // Stored readings become memorized and unsynchronized, so they are picked up for a
            // later sync.
            ListaRegistrazioni.ToList().ForEach(item =>
            {
                item.Sincronizzato = false;
                item.DataSincronizzato = null;
                item.Memorizzato = true;
            });

            await App.Database.UpdateAuditDatiRollPitch(ListaRegistrazioni.ToList());

            // Without nonconformities, only the readings and the attachment are saved. The answer
            // and audit state updates happen only in the other branch.
            if (!Processo.PrevedeNc)
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    await SaveFile(filePath, null);
                }
            }
            else
            {
                var dettagliEsist = App.Database.GetAuditRisposteDettaglioFromIdRisposta(Audit.IdAudit, Domanda.IdRispostaGuid);
                // Details whose IdStatoNC is not 3 are counted separately for type "R" and type
                // "P".
                var NcPresentiRoll = dettagliEsist.Where(w => w.IdStatoNC != 3 && w.TypeRP == "R");
                var NcPresentiPitch = dettagliEsist.Where(w => w.IdStatoNC != 3 && w.TypeRP == "P");
				var contaNcPresentiRoll = NcPresentiRoll.Count();
				var contaNcPresentiPitch = NcPresentiPitch.Count();

				var PrimarioOSecondarioRoll = 0;
				var PrimarioOSecondarioPitch = 0;

				// A negative mean gives a PRIMARIA nonconformity, any other mean SECONDARIA. For
				// example, roll -2.5 is primary and 2.5 is secondary.
				if (NcDaCreareRoll)
				{
					if (valoreMedioRoll < 0)
						PrimarioOSecondarioRoll = (int)EnumTipoNC.PRIMARIA;
					else
						PrimarioOSecondarioRoll = (int)EnumTipoNC.SECONDARIA;
				}
				if (NcDaCrearePitch)
				{
					if (valoreMedioPitch < 0)
						PrimarioOSecondarioPitch = (int)EnumTipoNC.PRIMARIA;
					else
						PrimarioOSecondarioPitch = (int)EnumTipoNC.SECONDARIA;
				}

				// Nc da creare
				if (NcDaCreare)
                {
                    // Inserimento NC
                    if (contaNcPresentiRoll == 0 && contaNcPresentiPitch == 0)
                    {
						// New details are created only when no counted detail of either type
						// exists. The answer is then set to "0".
						if(NcDaCreareRoll)
						{
							var resultNc = await InsertNc(Audit, Domanda, PrimarioOSecondarioRoll, NcDaCreareRoll, false);
							arrIdDettRisp[0] = resultNc.IdRispostaDettaglioGuid;
						}
						if(NcDaCrearePitch)
						{
							var resultNc = await InsertNc(Audit, Domanda, PrimarioOSecondarioPitch, false, NcDaCrearePitch);
							arrIdDettRisp[1] = resultNc.IdRispostaDettaglioGuid;
						}
                        //Inserimento risposta nel caso non fosse ancora stata data
                        Domanda.Risposta = "0";
                    }

                    // Modifica NC
                    if (Dettaglio != null && Dettaglio.Count() > 0)
                    {
						// When the page was opened on a detail, " --> mean" of the detail's own
						// axis is added to its text. Its state becomes APERTO if that axis is
						// still out of range, otherwise CHIUSO; a roll detail whose mean is back
						// within limits is closed.
						var temp = 1;
						var d = Dettaglio[0];
                        d.IdUtenteModifica = Settings.UserId;
                        d.DataRisposta = StartRec;
                        var test = d.Testo;
                        if (d.TypeRP.Equals("R"))
                        {
							test += " --> " + valoreMedioRoll.ToString();
							arrIdDettRisp[0] = d.IdRispostaDettaglioGuid;
							if(NcDaCreareRoll)
								temp = (int)EnumTipoNC.APERTO;
							else
								temp = (int)EnumTipoNC.CHIUSO;
						}
						else
						{
							test += " --> " + valoreMedioPitch.ToString();
							arrIdDettRisp[1] = d.IdRispostaDettaglioGuid;
							if(NcDaCrearePitch)
								temp = (int)EnumTipoNC.APERTO;
							else
								temp = (int)EnumTipoNC.CHIUSO;
						}
						d.Testo = test;
                        d.IdStatoNC = temp;

                        _ = App.Database.UpdateAuditRispostaDettaglio(d);
                        await DuplicazioneHelper.CercaDettagliDaDuplicare(d.IdAudit, d.IdRispostaDettaglioGuid, d.IdRispostaGuid, "MOD_DETT");

						// An axis flagged now but with no counted detail gets a new detail, which
						// replaces the Guid in its slot.
						if(NcDaCreareRoll && contaNcPresentiRoll == 0)
						{
							// Inserimento NC
							var resultNc = await InsertNc(Audit, Domanda, PrimarioOSecondarioRoll, NcDaCreareRoll, false);
							arrIdDettRisp[0] = resultNc.IdRispostaDettaglioGuid;
						}
						if(NcDaCrearePitch && contaNcPresentiPitch == 0)
						{
							// Inserimento NC
							var resultNc = await InsertNc(Audit, Domanda, PrimarioOSecondarioPitch, false, NcDaCrearePitch);
							arrIdDettRisp[1] = resultNc.IdRispostaDettaglioGuid;
						}
					}
                }
                else
                {
					// All within limits. The detail the page was opened on is closed, and gets the
					// mean appended only if exactly one counted detail of its own type exists. The
					// answer becomes "1" when exactly one detail is counted in total, or when no
					// detail was passed in.
					if (Dettaglio != null && Dettaglio.Count() > 0)
					{
						var d = Dettaglio[0];
                    
						var test = d.Testo;
						if(contaNcPresentiRoll == 1 && d.TypeRP.Equals("R"))
						{
							test += " --> " + valoreMedioRoll.ToString();
							arrIdDettRisp[0] = d.IdRispostaDettaglioGuid;
						}
						if(contaNcPresentiPitch == 1 && d.TypeRP.Equals("P"))
						{
							test += " --> " + valoreMedioPitch.ToString();
							arrIdDettRisp[1] = d.IdRispostaDettaglioGuid;
						}
						d.Testo = test;
						d.IdStatoNC = (int)EnumTipoNC.CHIUSO;
						d.IdUtenteModifica = Settings.UserId;
						d.DataRisposta = StartRec;

						_ = App.Database.UpdateAuditRispostaDettaglio(d);
						await DuplicazioneHelper.CercaDettagliDaDuplicare(d.IdAudit, d.IdRispostaDettaglioGuid, d.IdRispostaGuid, "MOD_DETT");

						if (contaNcPresentiRoll + contaNcPresentiPitch == 1)
							Domanda.Risposta = "1";
					}
					else
						Domanda.Risposta = "1";
					// Within limits, the file is also attached at answer level.
					if (!string.IsNullOrEmpty(filePath))
					{
						await SaveFileDomanda(filePath, Domanda);
					}
				}

                // The answer takes the recording start as its date. Its signatures are updated
                // with false, and the audit is moved to InCompilazione.
                Domanda.DataRisposta = StartRec;
                App.Database.UpdateAuditDomandeRisposte(Domanda, true);
                await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);

                await FunctionsHelper.UpdateStatoAudit(Audit, (int)EnumStatiAudit.InCompilazione);

                // Success requires at least one slot set. If nonconformities were due but details
                // already existed and the page was not opened on one, both slots stay null and the
                // page remains open.
                if (NcDaCreare)
                {
					insertOk = arrIdDettRisp[0] != null || arrIdDettRisp[1] != null;
                }

				// The file is copied once for each resolved detail, so each one gets its own
				// attachment.
				if(arrIdDettRisp[0] != null)
                {
					var resultNc = App.Database.GetAuditRispostaDettaglioFromIdDettaglio(Audit.IdAudit, (Guid)arrIdDettRisp[0]);
					if (!string.IsNullOrEmpty(filePath))
					{
						await SaveFile(filePath, new AuditRisposteDettaglio[] { resultNc });
					}
				}
				if(arrIdDettRisp[1] != null)
                {
					var resultNc = App.Database.GetAuditRispostaDettaglioFromIdDettaglio(Audit.IdAudit, (Guid)arrIdDettRisp[1]);
					if (!string.IsNullOrEmpty(filePath))
					{
						await SaveFile(filePath, new AuditRisposteDettaglio[] { resultNc });
					}
				}

			}

			// The source file is deleted after all copies are made.
			if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                File.Delete(filePath);
            }

			// Success goes back; failure re-enables the page and ends the busy state.
			if (insertOk)
			{
				MessagingCenter.Send(this, Models.Messages.GoBack.ToString());
            }
            else
            {
                IsEnabled = true;

                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
            }
        }

        /// <summary>
        /// Deletes the output files, then ClearScreen and Init, so the page returns to its state
        /// before recording.
        /// </summary>
        private async Task ExecuteResetCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());

            await FunctionsHelper.Log("ExecuteResetCommand");

            CancellaFile();

            ClearScreen();
            Init();
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        private async Task ExecuteShowHelpCommand()
        {
            await FunctionsHelper.Log("ExecuteShowHelpCommand");

            var popup = new PopupHelpPage(Parametro);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Writes a config file with the port, the process frequency and time, and DaCalibrare,
        /// then starts the calibration run.
        /// </summary>
        private async Task ExecuteSetTaraCommand(string s)
        {
            await FunctionsHelper.Log("ExecuteSetTaraCommand", s);

            if (s == "R")
                DaCalibrare = true;
            ClearScreen();
			fileConfigPath = AttachHelper.CreateIniFile(PortaRegistrazione, Processo.FrequenzaRegistrazione.Value, Processo.TempoRegistrazione.Value, DaCalibrare);
			await LanciaRegistrazione(fileConfigPath, true, s);
        }

        /// <summary>
        /// StartRec is reset before the config file is written, so every reading and detail of this
        /// run shares that timestamp.
        /// </summary>
        private async Task ExecuteRegistraCommand()
        {
            await FunctionsHelper.Log("ExecuteRegistraCommand");

            ClearScreen();
			StartRec = DateTime.Now;
			fileConfigPath = AttachHelper.CreateIniFile(PortaRegistrazione, Processo.FrequenzaRegistrazione.Value, Processo.TempoRegistrazione.Value, DaCalibrare);
			await LanciaRegistrazione(fileConfigPath);
        }

        #endregion
    }
}
