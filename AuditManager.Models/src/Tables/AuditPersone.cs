using Newtonsoft.Json;
using SQLite;
using System.Net;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le persone coinvolte durante il controllo.
    /// </summary>
    [Table("AuditPersone")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditPersone : BaseTable
    {
        #region Variabili

        /// <summary>
        /// Nome and Cognome are HTML-decoded on set but do not raise PropertyChanged. Changes to
        /// them are not pushed to bindings, unlike Immagine and Firma.
        /// </summary>
        private string _Nome;
        private string _Cognome;
        private string immagine;
        /// <summary>
        /// Immagine and Firma are plain strings; the Scaricato flags record whether the matching
        /// content has been fetched from the server. Both pairs are persisted and serialized.
        /// </summary>
        private string firma;
        private bool immagineScaricata;
        private bool firmaScaricata;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco della Persona.
        /// </summary>
        [NotNull]
        public int IdPersona { get; set; }

        /// <summary>
        /// Identificativo univoco del Controllo.
        /// </summary>
        [NotNull]
        public int IdAudit { get; set; }

        /// <summary>
        /// Nome della persona.
        /// </summary>
        public string Nome
        {
            get { return _Nome; }
            set { _Nome = WebUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Cognome della persona.
        /// </summary>
        public string Cognome
        {
            get { return _Cognome; }
            set { _Cognome = WebUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Telefono della persona.
        /// </summary>
        public string Telefono { get; set; }

        /// <summary>
        /// Mail della persona.
        /// </summary>
        public string Mail { get; set; }

        /// <summary>
        /// Immagine della persona.
        /// </summary>
        public string Immagine
        {
            get { return immagine; }
            set
            {
                immagine = value;
                OnPropertyChanged("Immagine");
            }
        }

        /// <summary>
        /// Firma della persona.
        /// </summary>
        public string Firma
        {
            get { return firma; }
            set
            {
                firma = value;
                OnPropertyChanged("Firma");
            }
        }

        /// <summary>
        /// Messaggio della persona.
        /// </summary>
        public string Messaggio { get; set; }

        /// <summary>
        /// Indica se la foto della persona è stata scaricata dal server.
        /// </summary>
        public bool ImmagineScaricata
        {
            get { return immagineScaricata; }
            set
            {
                immagineScaricata = value;
                OnPropertyChanged("ImmagineScaricata");
            }
        }

        /// <summary>
        /// Indica se la firma della persona è stata scaricata dal server.
        /// </summary>
        public bool FirmaScaricata
        {
            get { return firmaScaricata; }
            set
            {
                firmaScaricata = value;
                OnPropertyChanged("FirmaScaricata");
            }
        }

        /// <summary>
        /// Indica se il campo mail va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool MailVisibile { get; set; }

        /// <summary>
        /// Indica se il campo telefono va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool TelefonoVisibile { get; set; }

        /// <summary>
        /// Indica se il campo messaggio va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool MessaggioVisibile { get; set; }

        /// <summary>
        /// Nome e cognome in un unica proprietà.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string NomeCognome { get; set; }

        #endregion

        public AuditPersone()
        {
            // This runs before any property is assigned, when Nome and Cognome are both null, so
            // the concatenation gives " ". Later assignments to Nome or Cognome do not update
            // NomeCognome.
            NomeCognome = Nome + " " + Cognome;
        }
    }
}
