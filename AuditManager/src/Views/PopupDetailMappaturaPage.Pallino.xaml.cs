/*
 * Declares a popup page that builds itself from compiled XAML, plus a Pallino type pairing a
 * SkiaSharp paint with a point.
 */
using Rg.Plugins.Popup.Services;
using SkiaSharp;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDetailMappaturaPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        public PopupDetailMappaturaPage()
        {
            // Named XAML elements stay null until this call builds the layout.
            InitializeComponent();

        }
    }

    public class Pallino
    {
        public SKPaint Disegno { get; set; }
        public SKPoint Punto { get; set; }
    }
}
