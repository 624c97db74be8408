using System;
using Xamarin.Forms;

namespace AuditManager.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class Domanda5ViewCell : StackLayout
	{
		public Domanda5ViewCell ()
		{
            try
            {
                 InitializeComponent();
            } catch (Exception ex)
            {
                throw ex;
            }
		}
	}
}
