/*
 * Builds a stack-layout view from compiled XAML, passing any loading exception on to the caller.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class Domanda5ViewCell : StackLayout
	{
		public Domanda5ViewCell ()
		{
            try
            {
                 // Creates the elements declared in the XAML markup.
                 InitializeComponent();
            } catch (Exception ex)
            {
                throw ex;
            }
		}
	}
}
