/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML; the constructor builds
 * that content.
 */
using System;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda9ViewCell : Xamarin.Forms.StackLayout
	{
		public Domanda9ViewCell ()
		{
            try
            {
                // Creates the child controls from the paired XAML; any exception is rethrown to
                // the caller.
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
	}
}
