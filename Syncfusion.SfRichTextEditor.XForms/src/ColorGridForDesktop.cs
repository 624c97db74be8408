/*
 * Lays out a grid of clickable color swatches, one per entry of a two-dimensional color array, and
 * tracks the selected one. A click clears the old selection's border, forwards to the shared
 * ToolbarHelper, then marks the clicked swatch black.
 */
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    class ColorGridForDesktop : Grid
    {
        internal ToolbarHelper toolbarHelper;

        /// <summary>
        /// Starts as a button never added to the grid, so the first click's border reset has no
        /// visible effect.
        /// </summary>
        internal SfButton selectedButton = new SfButton();

        internal ColorGridForDesktop(Color[,] colorarray, ToolbarHelper helper)
        {
            toolbarHelper = helper;
            this.BackgroundColor = Color.FromHex("#E5E5E5");
            // Dimension 0 gives rows and dimension 1 gives columns: a 5-by-10 array makes 5 rows
            // of 10 cells, each 25 units square.
            int row = colorarray.GetLength(0);
            int column = colorarray.GetLength(1);
            for (var i = 0; i < row; i++)
            {
                this.RowDefinitions.Add(new RowDefinition() { Height = 25 });
            }
            for (var i = 0; i < column; i++)
            {
                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = 25 });
            }
            this.RowSpacing = 0;
            this.ColumnSpacing = 0;
            for (var i = 0; i < row; i++)
            {
                for (var j = 0; j < column; j++)
                {
                    var button = new SfButton();
                    SetRow(button, i);
                    SetColumn(button, j);
                    button.BackgroundColor = colorarray[i, j];
                    button.BorderWidth = 1;
                    button.BorderColor = Color.FromHex("#E5E5E5");
                    button.Clicked += FontColorButton_Clicked;
                    this.Children.Add(button);
                }
            }
        }

        void FontColorButton_Clicked(object sender, EventArgs e)
        {
            // A deselected swatch keeps a white border rather than its initial light gray.
            selectedButton.BorderColor = Color.White;
            toolbarHelper.Colorbtn_Clicked(sender, e);
            (sender as SfButton).BorderColor = Color.Black;
            selectedButton = sender as SfButton;
        }
    }
}
