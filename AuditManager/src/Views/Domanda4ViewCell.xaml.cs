using System;
using AuditManager.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LabelHtml.Forms.Plugin.Abstractions;
using AuditManager.Controls;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Domanda4ViewCell : StackLayout
    {

        public Domanda4ViewCell()
        {
            try
            {
                // Builds the elements declared in the paired XAML, including the picker that
                // Button_Clicked toggles, so it has to run before any click is handled.
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            // Flips the current state, so each click opens a closed picker or closes an open one.
            picker.IsOpen = !picker.IsOpen;
        }
    }

}
