/*
 * Loads its XAML layout and, whenever comboBox gains focus, sizes its dropdown to the main page
 * width.
 */
using System;
using Xamarin.Forms;

namespace AuditManager.Views
{ 
    public partial class Domanda6ViewCell : Xamarin.Forms.StackLayout
    {
        public Domanda6ViewCell()
		{
			try
			{
			    InitializeComponent();
			}
			catch (Exception e)
			{
			    throw e;
			} 
		}

        private void comboBox_Focused(object sender, FocusEventArgs e)
        {
            // Truncates after subtracting, e.g. width 400.7 gives 350.
            comboBox.DropDownWidth = (int)Application.Current.MainPage.Width - 50;
        }
    }
}
