/*
 * Holds the text for a QR-code reading popup; setting Message stores it and raises a
 * property-change notification so a bound view redraws.
 */
using AuditManager.Helpers;

namespace AuditManager.ViewModels.Common
{
    public class PopupReadQRCodeViewModel : BaseViewModel
    {
        #region Fields
        string _Message;
        #endregion

        #region Properties
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region Methods
        public PopupReadQRCodeViewModel()
        {
        }
        #endregion
    }
}
