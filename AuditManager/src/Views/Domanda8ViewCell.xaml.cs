/*
 * Defines a StackLayout view whose child elements come from its companion XAML markup.
 */
using System;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class Domanda8ViewCell : StackLayout
    {
        public Domanda8ViewCell()
        {
            try
            {
                // Builds this instance's children from the XAML layout.
                this.InitializeComponent();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}
