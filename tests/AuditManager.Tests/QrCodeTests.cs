/*
 * Runs the QR flow end to end. It records an NC on audit 101, goes back to the questionnaire,
 * scans an unknown GUID and then the NC's GUID, and prints the label of the NC it opened.
 * ShowCamera turns each code into a PNG whose path goes in AUDITMANAGER_QR_IMAGE. The print step
 * takes its devices from BLUETOOTH_PAIRED_DEVICES and is observed through Console.Out, and both
 * are restored before the output is checked.
 */
using System;
using System.IO;
using System.Linq;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using AuditManager.Views;
using AuditManager.Views.Questionario.Popup;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using R = AuditManager.Resx.AppResources;

namespace AuditManager.Tests
{
    /// <summary>
    /// An NC's QR label printed on a Bluetooth printer, and a label scanned to open its NC. Their
    /// toolbar items are never shown (their flags are never set), so their commands are run.
    /// </summary>
    public class QrCodeTests
    {
        // What the camera sees: a QR code holding the text.
        static void ShowCamera(string text)
        {
            // The writer returns a 300 by 300 bit matrix, and every set module becomes a black
            // pixel.
            var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 300, 300);
            using var bitmap = new SKBitmap(300, 300);
            for (var x = 0; x < 300; x++)
                for (var y = 0; y < 300; y++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
            // A fresh GUID gives each call its own file, so the variable always points at the
            // newest code.
            var path = Path.Combine(Path.GetTempPath(), "qr-" + Guid.NewGuid().ToString("N") + ".png");
            using (var file = File.Create(path))
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            Environment.SetEnvironmentVariable("AUDITMANAGER_QR_IMAGE", path);
        }

        [Fact]
        public void ScanningAnNcLabelOpensTheNcAndItsLabelPrints()
        {
            var app = Walk.Home();
            Walk.Questions(app, 101, 0);
            var page = Walk.NewNc(1, "Estintore scarico");
            var dialogs = HeadlessPlatform.Dialogs.Count;
            Walk.Click(AppHarness.Descendants(page).OfType<Button>().Last(b => b.IsVisible));
            // Only dialogs that appear after the click count, so an older OK message cannot
            // satisfy the wait.
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Skip(dialogs).Any(d => d.Contains(R.StringNuovoDettaglioOK)));
            var nc = app.Db.Table<AuditRisposteDettaglio>().Single(n => n.Testo == "Estintore scarico");
            Walk.Back<QuestionarioPage>();

            // A random GUID matches no NC, so the scanner stays open and shows its not-found text.
            ShowCamera(Guid.NewGuid().ToString());
            ((QuestionarioViewModel)Walk.Current.BindingContext).ReadQRCodeCommand.Execute(null);
            var scanner = Walk.Popup<PopupReadQRCodePage>();
            var overlay = Walk.Find<ZXing.Net.Mobile.Forms.ZXingDefaultOverlay>(scanner);
            AppHarness.RunUntil(() => overlay.BottomText == R.ReadQRCodeNCNotFound);
            // The NC's GUID followed by a line break must still open that NC.
            ShowCamera(nc.IdRispostaDettaglioGuid + "\r\n");
            AppHarness.RunUntil(() => Walk.Current is DettaglioPage && PopupNavigation.Instance.PopupStack.Count == 0);
            var opened = (DettaglioViewModel)Walk.Current.BindingContext;
            Assert.Equal(nc.IdRispostaDettaglioGuid, opened.Dettaglio.Single().IdRispostaDettaglioGuid);
            Assert.Equal("Estintore scarico", Walk.Current.FindByName<Editor>("entry1").Text);

            // There are two paired devices, separated by a semicolon, and the printer popup is
            // expected to preselect the second one.
            Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED_DEVICES", "Auricolari;MHT-P80F");
            var output = new StringWriter();
            var stdout = Console.Out;
            // Printer output is read from the console, so Console.Out is swapped here. The finally
            // block puts it back and clears both variables even if a step fails.
            Console.SetOut(output);
            try
            {
                opened.StampaQRCodeCommand.Execute(null);
                var printers = Walk.Popup<PopupSelectPrinterPage>();
                Assert.Equal("MHT-P80F", Walk.Find<Syncfusion.XForms.ComboBox.SfComboBox>(printers).SelectedItem);
                Walk.Click(AppHarness.Descendants(printers).OfType<Button>().Last());
                AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 0);
            }
            finally
            {
                Console.SetOut(stdout);
                Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED_DEVICES", null);
                Environment.SetEnvironmentVariable("AUDITMANAGER_QR_IMAGE", null);
            }
            // The printed block must contain the chosen device's name and, inside the QR command,
            // the NC's GUID followed by a line break.
            Assert.Contains("BLUETOOTH MHT-P80F: ! 0 200 210 230 1\r\nB QR 300 25 M 2 U 10\r\nMA," + nc.IdRispostaDettaglioGuid + "\r\nENDQR\r\n", output.ToString());
            Assert.Contains("PRINT\r\n", output.ToString());
        }
    }
}
