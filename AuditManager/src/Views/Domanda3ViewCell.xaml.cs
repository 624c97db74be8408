/*
 * Defines a StackLayout view whose child controls are built from its paired XAML markup when
 * constructed.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
	public partial class Domanda3ViewCell : StackLayout
	{
		public Domanda3ViewCell()
		{
            try
            {
                // Loading the XAML here creates the named child elements, so they exist only after
                // this call returns.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
	}
}
