/*
 * Bindable model for one button tied to a question. It holds the button's image, text, command,
 * order and a Guid parameter id, and it notifies the view when the button's enabled or visible
 * state changes.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace AuditManager.Data
{
    public class BottoneDomanda : INotifyPropertyChanged
    {
        #region Private Fields

        private Boolean _IsButtonEnabled;
        private Boolean _IsButtonVisible;

        #endregion Private Fields

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Only IsButtonEnabled and IsButtonVisible raise PropertyChanged. The other properties are
        /// auto-properties, so changing them after binding does not update the view.
        /// </summary>
        public Boolean IsButtonEnabled
        {
            get { return _IsButtonEnabled; }
            set
            {
                _IsButtonEnabled = value;
                OnPropertyChanged("IsButtonEnabled");
            }
        }

        public Boolean IsButtonVisible
        {
            get { return _IsButtonVisible; }
            set
            {
                _IsButtonVisible = value;
                OnPropertyChanged("IsButtonVisible");
            }
        }

        public String ButtonImage { get; set; }

        public Command ButtonCommand { get; set; }

        public Guid IdParametro { get; set; }

        public int Ordine { get; set; }

        public string TestoBottone { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public BottoneDomanda()
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Both notifying setters pass their property name as a literal string, so renaming either
        /// property means updating that string as well.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion Protected Methods
    }
}
