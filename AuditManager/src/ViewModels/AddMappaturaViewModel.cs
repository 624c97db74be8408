/*
 * Lets the user place a question's details on a map image. The constructor copies the audit,
 * checklist, category, question and detail array from the navigation parameter, builds the page
 * title and reads the first detail and its state. GetListaMappe loads the audit's map attachments
 * and, if the first detail was already placed, restores its coordinates and its map. A tap routed
 * through SelectImageCommand picks a map and announces it over MessagingCenter. SaveAttachCommand
 * writes the chosen map name and the current X and Y to every detail, then marks the audit in
 * progress and sends GoBack.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Shared.Types;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace AuditManager.ViewModels
{
    public class AddMappaturaViewModel : BaseViewModel
    {
        string pageTitle = string.Empty;
        string immagineSelezionata = string.Empty;

        /// <summary>
        /// Audit, Categoria and Domanda in parametro must be non-null, because their members are
        /// read directly. When Dettaglio has at least one entry, the first one becomes
        /// DettaglioAperto and the title gains the parametro title. For example, category "A",
        /// question "Q" and title "T" give "A - Q - T". SetVisibilities must run after Audit and
        /// Categoria are set, because it reads both.
        /// </summary>
        public AddMappaturaViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            
            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            PageTitle = Categoria.DescCategoria + " - " + Domanda.Testo;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                DettaglioAperto = Dettaglio.FirstOrDefault();
                PageTitle += " - " + parametro.Titolo;
                StatoDettaglio = App.Database.GetStatoNc(DettaglioAperto.IdStatoNC);
            }
            SetVisibilities();

            // Starts empty so bindings have a collection before GetListaMappe replaces it with the
            // loaded maps.
            listaMappe = new ObservableCollection<AuditAllegati>();

            // The command takes the raw tap arguments as object, and ExecuteSelectImageCommand
            // acts only on Syncfusion ItemTappedEventArgs.
            SelectImageCommand = new Command<object>((obj) =>
            {
                ExecuteSelectImageCommand(obj);
            });

            SaveAttachCommand = new Command<Stream>(async (s) => await ExecuteSaveAttachCommand(s));

            // Depends only on the audit id and the map attachment type, so it is set once here and
            // not recomputed when the selection changes.
            PathImageFile = AttachHelper.SetAttachFullPath(Audit.IdAudit,  EnumTipoAllegato.Mappa);
        }

        AuditManager.Models.Tables.Audit audit;
        public AuditManager.Models.Tables.Audit Audit
        {
            get { return audit; }
            set
            {
                audit = value;
                OnPropertyChanged("Audit");
            }
        }

        AuditChecklist checklist;
        public AuditChecklist Checklist
        {
            get { return checklist; }
            set
            {
                checklist = value;
                OnPropertyChanged("Checklist");
            }
        }

        AuditCategorie categoria;
        public AuditCategorie Categoria
        {
            get { return categoria; }
            set
            {
                categoria = value;
                OnPropertyChanged("Categoria");
            }
        }

        AuditDomandeRisposte domanda;
        public AuditDomandeRisposte Domanda
        {
            get { return domanda; }
            set
            {
                domanda = value;
                OnPropertyChanged("Domanda");
            }
        }

        AuditRisposteDettaglio[] dettaglio;
        public AuditRisposteDettaglio[] Dettaglio
        {
            get { return dettaglio; }
            set
            {
                dettaglio = value;
                OnPropertyChanged("Dettaglio");
            }
        }

        AuditRisposteDettaglio dettaglioAperto;
        public AuditRisposteDettaglio DettaglioAperto
        {
            get { return dettaglioAperto; }
            set
            {
                dettaglioAperto = value;
                OnPropertyChanged("DettaglioAperto");
            }
        }

        StatiDomandeRisposteDettaglio statoDettaglio;
        public StatiDomandeRisposteDettaglio StatoDettaglio
        {
            get { return statoDettaglio; }
            set
            {
                statoDettaglio = value;
                OnPropertyChanged("StatoDettaglio");
            }
        }

        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        ObservableCollection<AuditAllegati> listaMappe;
        public ObservableCollection<AuditAllegati> ListaMappe
        {
            get { return listaMappe; }
            set
            {
                listaMappe = value;
                OnPropertyChanged("ListaMappe");
            }
        }

        AuditAllegati mappaSelezionata;
        public AuditAllegati MappaSelezionata
        {
            get { return mappaSelezionata; }
            set
            {
                mappaSelezionata = value;
                OnPropertyChanged("MappaSelezionata");
            }
        }

        public string ImmagineSelezionata
        {
            get { return immagineSelezionata; }
            set
            {
                immagineSelezionata = value;
                OnPropertyChanged("ImmagineSelezionata");
            }
        }

        string pathImageFile;
        public string PathImageFile
        {
            get { return pathImageFile; }
            set
            {
                pathImageFile = value;
                OnPropertyChanged("PathImageFile");
            }
        }

        /// <summary>
        /// Position on the selected map, sent to the details by ExecuteSaveAttachCommand. Both X
        /// and Y must be above zero for anything to be saved, so 0 on either axis counts as not
        /// placed.
        /// </summary>
        float x;
        public float X
        {
            get { return x; }
            set
            {
                x = value;
                OnPropertyChanged("X");
            }
        }

        float y;
        public float Y
        {
            get { return y; }
            set
            {
                y = value;
                OnPropertyChanged("Y");
            }
        }

        public Command<object> SelectImageCommand { get; set; }
        public Command<Stream> SaveAttachCommand { get; set; }

        /// <summary>
        /// Editing is allowed only while the audit state is below Completato and the category is
        /// not read-only. Every toolbar and attachment action from the base class is hidden on this
        /// page, including the take-photo button.
        /// </summary>
        public void SetVisibilities()
        {
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly;

            AllegatoPrincipaleVisible = false;
            AddAuditVisible = false;
            SearchVisible = false;
            FilterVisible = false;
            AddDomandaVisible = false;
            RispostaMultiplaVisible = false;
            DettaglioAuditVisible = false;
            StampaVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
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
        /// Keeps only attachments whose TipoDocumento equals the exact string "Mappa". It reads
        /// DettaglioAperto, so it expects the constructor to have found at least one detail. It
        /// also expects CoordinataX and CoordinataY to hold values whenever IsMappata is true,
        /// because .Value is read from each.
        /// </summary>
        public void GetListaMappe()
        {
            List<AuditAllegati> lista = App.Database.GetListaAllegati(Audit.IdAudit);
            lista = lista.Where(w => w.TipoDocumento == "Mappa").ToList();
            ListaMappe = new ObservableCollection<AuditAllegati>(lista);
            if(DettaglioAperto.IsMappata == true)
			{
                X = (float)DettaglioAperto.CoordinataX.Value;
                Y = (float)DettaglioAperto.CoordinataY.Value;
                // Matched by attachment name, so if the saved map was renamed or removed this is
                // null and no picture is loaded.
                MappaSelezionata = ListaMappe.Where(w => w.NomeAllegato == DettaglioAperto.NomeMappa).FirstOrDefault();
                
                if (MappaSelezionata != null)
                {
                    ImmagineSelezionata = MappaSelezionata.PathAllegato;
                    // Sent only when a matching map exists, so subscribers hear about
                    // ImmagineSelezionata only after it holds a real path.
                    MessagingCenter.Send(this, Models.Messages.ImmagineSelezionata.ToString());
                }
            }
        }

        /// <summary>
        /// Finds the tapped item again in ListaMappe by PKID, so MappaSelezionata is the instance
        /// held by the list, then publishes that map's path. Any other argument type is ignored.
        /// </summary>
        private void ExecuteSelectImageCommand(object obj)
        {
            if (obj is ItemTappedEventArgs e)
            {
                AuditAllegati mappa = e.ItemData as AuditAllegati;
                MappaSelezionata = ListaMappe.Where(w => w.PKID == mappa.PKID).FirstOrDefault();
                ImmagineSelezionata = MappaSelezionata.PathAllegato;
                MessagingCenter.Send(this, Models.Messages.ImmagineSelezionata.ToString());
            }
        }

        /// <summary>
        /// The page gets OperationStarted first and OperationFinished last. If X or Y is not above
        /// zero, no detail is written, and only the finished message follows.
        /// </summary>
        private async Task ExecuteSaveAttachCommand(Stream stream)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteSaveAttachCommand", Log: string.Empty);

            if (X > 0 && Y > 0)
            {
                int insertedRows = 0;

                // Every detail in the array gets the same map name, coordinates and editing user.
                // Each update is followed by a duplication check tagged "MOD_DETT".
                // MappaSelezionata must already be chosen, because its name is read for each
                // detail.
                foreach (AuditRisposteDettaglio det in Dettaglio)
                {
                    det.IsMappata = true;
                    det.NomeMappa = MappaSelezionata.NomeAllegato;
                    det.CoordinataX = (decimal)X;
                    det.CoordinataY = (decimal)Y;

                    det.IdUtenteModifica = Settings.UserId;
                    insertedRows = App.Database.UpdateAuditRispostaDettaglio(det);
                    await DuplicazioneHelper.CercaDettagliDaDuplicare(det.IdAudit, det.IdRispostaDettaglioGuid, det.IdRispostaGuid, "MOD_DETT");
                }

                // insertedRows holds the count from the last detail's update only. That value
                // alone decides whether the audit moves to Lavorazione, the question's signatures
                // are updated with false and GoBack is sent.
                if (insertedRows > 0)
                {
                    await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                    MessagingCenter.Send(this, Models.Messages.GoBack.ToString());
                }
            }
            
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }
    }
}
