/*
 * Settings screen that creates its own SettingsViewModel as binding context, then loads its
 * compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AuditManager.Extensions;
using AuditManager.ViewModels;


namespace AuditManager.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : BasePage
	{
		public SettingsPage ()
		{
			BindingContext = new SettingsViewModel();
            
            InitializeComponent();
		}        
	}
}
