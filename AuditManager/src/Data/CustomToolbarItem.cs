/*
 * Extends the Syncfusion image editor's ToolbarItem with a person id and a signature string. Each
 * setter raises the inherited OnPropertyChanged, so a toolbar button carries both values with it.
 */
using Syncfusion.SfImageEditor.XForms;

namespace AuditManager.Data
{
    public class CustomToolbarItem : ToolbarItem
    {
        #region Private Fields

        private int idPersona;

        private string firma;

        #endregion Private Fields

        #region Public Properties

        public int IdPersona
        {
            get { return idPersona; }
            set
            {
                idPersona = value;
                OnPropertyChanged(nameof(IdPersona));
            }
        }

        public string Firma
        {
            get { return firma; }
            set
            {
                firma = value;
                OnPropertyChanged(nameof(Firma));
            }
        }

        #endregion Public Properties
    }
}
