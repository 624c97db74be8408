/*
 * Hold the choices of a combo-box question and the set of choices that belong to one answer,
 * identified by a Guid. Only Testo raises PropertyChanged, so a bound view refreshes just the
 * displayed text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace AuditManager.Data
{
    public class ValoriComboboxDomanda : INotifyPropertyChanged
    {
        string _Testo;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public int Id { get; set; }
        /// <summary>
        /// Setting Testo always raises PropertyChanged, even when the value does not change.
        /// </summary>
        public string Testo
        {
            get { return _Testo; }
            set
            {
                _Testo = value;
                OnPropertyChanged(nameof(Testo));
            }
        }
        /// <summary>
        /// Changes to Id, IdTipoDomanda and IdRispostaGuid do not notify bindings.
        /// </summary>
        public int IdTipoDomanda { get; set; }
        public Guid IdRispostaGuid { get; set; }
    }

    /// <summary>
    /// Groups combo values under the answer Guid they belong to.
    /// </summary>
    public class ValoriComboboxDomandaParametro : INotifyPropertyChanged
    {
        public Guid IdRispostaGuid { get; set; }
        public List<ValoriComboboxDomanda> ValoriComboboxDomanda { get; set; }

        public ValoriComboboxDomandaParametro()
        {
            // Starts with an empty list, so callers can add values without a null check.
            this.ValoriComboboxDomanda = new List<ValoriComboboxDomanda>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
