/*
 * Code-behind for a StackLayout whose child views come from its paired XAML, compiled at build
 * time and loaded in the constructor.
 */
using System;
using Shiny;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda10ViewCell : StackLayout
    {
        public Domanda10ViewCell()
        {
            try
            {
                // Builds the child views declared in the XAML; named elements are null until this
                // runs.
                InitializeComponent();
            }
            catch (Exception e)
            {
                // Any loading error reaches the caller, so the cell is never created half-built.
                throw e;
            }
        }
    }
}
