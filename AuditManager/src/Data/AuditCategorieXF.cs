/*
 * Extends the AuditCategorie row with a Xamarin.Forms ImageSource so a category can carry a
 * displayable image. Setting Image raises the inherited change notification.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using Xamarin.Forms;

namespace AuditManager.Data
{
    public class AuditCategorieXF : AuditCategorie
    {
        #region Private Fields

        private ImageSource image;

        #endregion Private Fields

        #region Public Properties

        public ImageSource Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        #endregion Public Properties
    }
}
