/*
 * Maps an attachment record to the replicated SQLite table "AuditAllegatiRisposta", identified by
 * Guids (IdAllegatoGuid, IdRispostaGuid) alongside the integer IdAllegato. The default constructor
 * creates a fresh record with a new Guid and current local times. The second builds one from an
 * AuditEvidenze, copying its identifiers and sync fields and deriving a short plain-text preview
 * from its HTML. GetImmagine chooses the image file from TipoAllegato.
 */
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Helpers;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Net;

namespace AuditManager.Models.Tables
{
    [Table("AuditAllegatiRisposta")]
    [TableReplication(Replicate = true)]
    public class AuditAllegatiRisposta: AuditBaseTable
    {
        [NotNull]
        public int IdAllegato { get; set; }

        [NotNull]
        public Guid IdAllegatoGuid { get; set; }

        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        public int? IdRispostaDettaglio { get; set; }
        public Guid? IdRispostaDettaglioGuid { get; set; }
        public int? IdStatoNcCreazione { get; set; }

        [NotNull]
        public string TipoAllegato { get; set; }

        string pathAllegato;
        public string PathAllegato
        {
            get => pathAllegato;
            set { pathAllegato = value; OnPropertyChanged(nameof(PathAllegato)); }
        }

        string nomeAllegato;
        public string NomeAllegato
        {
            get => nomeAllegato;
            // Decodes HTML entities like AuditAllegati.NomeAllegato, but unlike PathAllegato
            // raises no change notification.
            set => nomeAllegato = WebUtility.HtmlDecode(value);
        }
        public DateTime DataAllegato { get; set; }

        public Guid? IdAllegatoDupl { get; set; }
        public Guid? IdAllegatoBackend { get; set; }

        bool scaricato;
        public bool Scaricato
        {
            get => scaricato;
            set
            {
                scaricato = value;
                OnPropertyChanged(nameof(Scaricato));
            }
        }

        /// <summary>
        /// Memory-only, but notifies, so an image assigned after binding is announced.
        /// </summary>
        string immagine;
        [Ignore]
        [JsonIgnore]
        public string Immagine
        {
            get { return immagine; }
            set
            {
                immagine = value;
                OnPropertyChanged(nameof(Immagine));
            }
        }
        [Ignore]
        [JsonIgnore]
        public string ColoreStatoNcCreazione { get; set; }

        [Ignore]
        [JsonIgnore]
        public string TestoAllegato { get; set; }

        /// <summary>
        /// IdAllegatoBackend and IdAllegatoDupl start equal to IdAllegatoGuid, so a new record
        /// carries the same Guid in all three. Times use DateTime.Now, i.e. local time.
        /// </summary>
        public AuditAllegatiRisposta()
        {
            IdAllegato = 0;
            IdAllegatoGuid = Guid.NewGuid();
            DataAllegato = DateTime.Now;
            DataCreazione = DateTime.Now;
            IdAllegatoBackend = IdAllegatoGuid;
            IdAllegatoDupl = IdAllegatoGuid;
        }

        /// <summary>
        /// Does not chain to the default constructor, so IdAllegato stays 0 and IdAllegatoBackend
        /// and IdAllegatoDupl stay null. Allegato feeds PathAllegato, NomeAllegato (HTML-decoded)
        /// and the preview alike.
        /// </summary>
        public AuditAllegatiRisposta(AuditEvidenze evidenza)
        {
            PKID = evidenza.PKID;
            IdAudit = evidenza.IdAudit;
            IdAllegatoGuid = evidenza.IdEvidenza;
            IdRispostaGuid = evidenza.IdRispostaGuid;
            IdRispostaDettaglio = evidenza.IdRispostaDettaglio;
            IdRispostaDettaglioGuid = evidenza.IdRispostaDettaglioGuid;
            IdStatoNcCreazione = evidenza.IdStatoNcCreazione;
            TipoAllegato = "Evidenza";
            PathAllegato = evidenza.Allegato;
            NomeAllegato = evidenza.Allegato;
            DataAllegato = evidenza.DataAllegato;
            Scaricato = evidenza.Scaricato;
            Immagine = evidenza.Immagine;
            ColoreStatoNcCreazione = evidenza.ColoreStatoNcCreazione;
            Sincronizzato = evidenza.Sincronizzato;
            DataSincronizzato = evidenza.DataSincronizzato;
            DataCreazione = evidenza.DataCreazione;
            Attivo = evidenza.Attivo;
            DataModifica = evidenza.DataModifica;
            DataCancellazione = evidenza.DataCancellazione;
            // HtmlAgilityPack parses Allegato, and InnerText drops the tags. The text is cut to
            // its first 40 characters, then " ..." is appended in every case. For example, 100
            // characters give 40 + 4 = 44, and "Short note" (10) becomes "Short note ..." (14).
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(evidenza.Allegato);
            TestoAllegato = htmlDoc.DocumentNode.InnerText;
            if (TestoAllegato.Length > 40)
                TestoAllegato = TestoAllegato.Substring(0, 40);
            TestoAllegato = TestoAllegato + " ...";
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Photo, Drawing, Rollpitch and Mappa share one
        /// icon. FileSystem, null and any unlisted value fall to SharedUtils.GetFileImage, which
        /// also receives Scaricato.
        /// </summary>
        public string GetImmagine()
        {
            string path = "";
            switch (TipoAllegato)
            {
                case "Video":
                    path = "icon_video_big.png";
                    break;
                case "Audio":
                    path = "icon_audio_big.png";
                    break;
                case "Photo":
                    path = "icon_image_big.png";
                    break;
                case "Drawing":
                    path = "icon_image_big.png";
                    break;
                case "Rollpitch":
                    path = "icon_image_big.png";
                    break;
                case "Mappa":
                    path = "icon_image_big.png";
                    break;
                case "Evidenza":
                    path = "icon_azioni_evidenze_dark.png";
                    break;
                case "FileSystem":
                default:
                    path = SharedUtils.GetFileImage(PathAllegato, Scaricato);
                    break;
            }

            return path;
        }
    }
}
