using Newtonsoft.Json;
using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta i dati del pitch e del roll nelle risposte del controllo.
    /// </summary>
    [Table("AuditDatiRollPitch")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditDatiRollPitch : AuditBaseTable
    {
        #region Variabili

        /// <summary>
        /// Unlike the checklist counters, these readings have no [Ignore], so they are stored as
        /// columns and sent during sync.
        /// </summary>
        private float _ValorePitch;
        private float _ValoreRoll;
        /// <summary>
        /// The tares are double while the readings are float. Combining a reading with its tare
        /// promotes the result to double.
        /// </summary>
        private double _TaraRoll;
        private double _TaraPitch;
        private double _Secondi;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco della Risposta.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un int che viene incrementato per ogni controllo. E' nullable perchè inizialmente non viene salvato e viene modificato dopo la sincronizzazione. Viene utilizzato per i controlli.
        /// </summary>
        public int? IdRispostaDettaglio { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un Guid che NON viene incrementato per ogni controllo. E' nullable perchè non tutte le risposte usano Guid come Id. Viene utilizzato per i controlli.
        /// </summary>
        public Guid? IdRispostaDettaglioGuid { get; set; }

        /// <summary>
        /// Valore del Pitch.
        /// </summary>
        public float ValorePitch
        {
            get { return _ValorePitch; }
            set
            {
                _ValorePitch = value;
                OnPropertyChanged("ValorePitch");
            }
        }

        /// <summary>
        /// Valore del Roll.
        /// </summary>
        public float ValoreRoll
        {
            get { return _ValoreRoll; }
            set
            {
                _ValoreRoll = value;
                OnPropertyChanged("ValoreRoll");
            }
        }

        /// <summary>
        /// Tara del Roll.
        /// </summary>
        public double TaraRoll
        {
            get { return _TaraRoll; }
            set
            {
                _TaraRoll = value;
                OnPropertyChanged("TaraRoll");
            }
        }

        /// <summary>
        /// Tara del Pitch.
        /// </summary>
        public double TaraPitch
        {
            get { return _TaraPitch; }
            set
            {
                _TaraPitch = value;
                OnPropertyChanged("TaraPitch");
            }
        }

        /// <summary>
        /// Durata in secondi della misurazione.
        /// </summary>
        public double Secondi
        {
            get { return _Secondi; }
            set
            {
                _Secondi = value;
                OnPropertyChanged("Secondi");
            }
        }

        /// <summary>
        /// Indica se il record che contiene i dati del pitch e del roll è stato salvato sul DB.
        /// </summary>
        public bool Memorizzato { get; set; }

        #endregion

        /// <summary>
        /// A new reading always starts as not stored. Code that saves the record is responsible for
        /// setting Memorizzato to true.
        /// </summary>
        public AuditDatiRollPitch()
        {
            Memorizzato = false;
        }
    }
}
