using Xamarin.Forms.Xaml;

// DettaglioPage.NamedElements already declares the page's named fields and loads DettaglioPage.xaml in
// __InitComponentRuntime, so the XAML is kept out of XamlG (the csproj removes it from its inputs)
// and this names its resource for the type, as XamlG would; XamlC then compiles it.
[assembly: XamlResourceId("AuditManager.src.Views.DettaglioPage.xaml", "src/Views/DettaglioPage.xaml", typeof(AuditManager.Views.DettaglioPage))]

namespace AuditManager.Views
{
    public partial class DettaglioPage
    {
        private void InitializeComponent()
        {
            __InitComponentRuntime();
        }
    }
}
