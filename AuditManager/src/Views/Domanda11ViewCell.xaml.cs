using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda11ViewCell : StackLayout
    {
        public Domanda11ViewCell()
        {
            try
            {
                // Builds the child views declared in the paired XAML file, which the
                // XamlCompilation attribute compiles at build time rather than parsing at runtime.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
