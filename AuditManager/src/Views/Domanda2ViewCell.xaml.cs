/*
 * Code-behind for a StackLayout whose child views are declared in XAML and built when it is
 * constructed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda2ViewCell : StackLayout
    {
        public Domanda2ViewCell()
        {
            try
            {
                // Builds the XAML-declared children; any exception here is rethrown out of the
                // constructor.
                InitializeComponent();
            }
            catch (Exception e)
            {

                throw e;
            }



        }


        










    }
}
