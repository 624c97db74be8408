/*
 * Code-behind for a StackLayout whose children are defined in compiled XAML and built when the
 * layout is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda1ViewCell : StackLayout
    {
        public Domanda1ViewCell()
        {
            try
            {
                // Any exception raised while building the XAML content reaches the code that
                // creates this layout.
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
