/*
 * Plain combo box entry with an integer id, a display name, a color string and a placeholder flag
 * that the constructor sets to false.
 */
namespace AuditManager.Data
{
    public class ComboboxItem
    {
        #region Public Constructors

        public ComboboxItem()
        {
            IsPlaceholder = false;
        }

        #endregion Public Constructors

        #region Public Properties

        public int ID { get; set; }

        public string Name { get; set; }

        public string Colore { get; set; }

        public bool IsPlaceholder { get; set; }

        #endregion Public Properties
    }
}
