/*
 * Serializable data holder for an attribute: id, description, order, a placeholder flag and an
 * optional GGRisoluzione value. The auto-properties do not raise PropertyChanged themselves, so
 * only a call to OnPropertyChanged notifies bindings.
 */
using System;
using System.ComponentModel;

namespace AuditManager.Data
{
    [Serializable]
    public class Attributo4 : INotifyPropertyChanged
    {
        #region Public Constructors

        /// <summary>
        /// A new attribute starts with Ordine 1 and counts as a real entry rather than a
        /// placeholder.
        /// </summary>
        public Attributo4()
        {
            Ordine = 1;
            IsPlaceholder = false;
        }

        #endregion Public Constructors

        #region Public Properties

        public int IdAttributo { get; set; }

        public string DescAttributo { get; set; }

        public int Ordine { get; set; }

        public bool IsPlaceholder { get; set; }

        public int? GGRisoluzione { get; set; }

        #endregion Public Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Protected Methods

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion Protected Methods
    }
}
