/*
 * Shows a chosen map image on a SkiaSharp canvas, lets the user mark one point on it, and keeps
 * that point in the view model as X and Y divided by divisors from AttachHelper. OnAppearing
 * subscribes MessagingCenter handlers for going back, image selection and busy state, then creates
 * the view model and loads its map list; OnDisappearing unsubscribes the same four messages. A
 * released touch on the picture sets touchedPoint, converts it into the model's X and Y and
 * repaints, while an already mapped detail is converted back the other way by DisegnaMappatura.
 * The paint and touch handlers share bitmap, touchedPoint, puntoNC and conversionInfo, and the
 * save button passes the encoded bitmap to the model's save command.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Services;
using AuditManager.ViewModels;
using FFImageLoading.Transformations;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.SfTabView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMappaturaPage : BasePage
    {
        private AddMappaturaViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        /// <summary>
        /// Decoded from the selected file; the previous bitmap is disposed before a new one
        /// replaces it.
        /// </summary>
        private SKBitmap bitmap;
        /// <summary>
        /// Radius of the drawn point in canvas units: 5 on UWP, 10 on other platforms.
        /// </summary>
        private int GrandezzaPunti { get; set; }
        /// <summary>
        /// While null no point is drawn; it is set by a released touch or by DisegnaMappatura.
        /// </summary>
        private SKPaint puntoNC = null;
        private SKPoint touchedPoint;
        /// <summary>
        /// Refreshed on every paint that has a bitmap; OnTouch tests touches against whatever the
        /// last paint stored here.
        /// </summary>
        private (float scale, float adjustedX, float adjustedY) conversionInfo;
        public AddMappaturaPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
            GrandezzaPunti = Device.RuntimePlatform == "UWP" ? 5 : 10;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Locks the orientation the device already has, so the canvas layout keeps its shape
            // until OnDisappearing unlocks it.
            if (CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.Landscape)
            {
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Landscape);
            }
            else
            {
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
            }

            MessagingCenter.Subscribe(this, Messages.GoBack.ToString(), async (AddMappaturaViewModel sender) =>
            {
                if (Parametro.NavigationFrom == NavigationFrom.Domanda || Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                {
                    await Navigation.PopAsync();
                }
                if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                {
                    // The loop body runs once: it removes the page below this one and then pops
                    // this page, so navigation goes back two levels.
                    for (int counter = 1; counter < 2; counter++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PopAsync();
                    }


                }
            });
            MessagingCenter.Subscribe(this, Messages.ImmagineSelezionata.ToString(), async (AddMappaturaViewModel sender) =>
            {
                // Modello is only assigned later in OnAppearing, but this handler runs only when
                // the message arrives.
                if (!string.IsNullOrEmpty(Modello.ImmagineSelezionata))
                {

                    using (FileStream file = File.OpenRead(Modello.ImmagineSelezionata))
                    {
                        if (file != null)
                        {
                            
                            bitmap?.Dispose();
                            bitmap = SKBitmap.Decode(file); 
                            // A new image clears the marked point, since the old position belongs
                            // to the previous picture.
                            puntoNC = null;
                            canvasView.InvalidateSurface();
                        }
                    }
                }

            });

            MessagingCenter.Subscribe(this, Messages.OperationStarted.ToString(), (AddMappaturaViewModel sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });
            MessagingCenter.Subscribe(this, Messages.OperationFinished.ToString(), (AddMappaturaViewModel sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });

            // A new view model is built on every appearance, after the handlers are subscribed.
            Modello = new AddMappaturaViewModel(Parametro);
            BindingContext = Modello;

            Modello.GetListaMappe();
            content.IsVisible = true;
            busyindicator.IsBusy = false;

            // The ?. check means a null DettaglioAperto skips redrawing the stored point.
            if (Modello.DettaglioAperto?.IsMappata == true)
            {
                DisegnaMappatura();
            }
            // StartTime is read back in OnDisappearing together with the audit id and the page
            // name.
            StartTime = FunctionsHelper.DispatcherTimerSetup();

        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AddMappaturaViewModel>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<AddMappaturaViewModel>(this, Messages.ImmagineSelezionata.ToString());
            MessagingCenter.Unsubscribe<AddMappaturaViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AddMappaturaViewModel>(this, Messages.OperationFinished.ToString());
            CrossDeviceOrientation.Current.UnlockOrientation();
            Modello.OnDisappearing();
            base.OnDisappearing();
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "AddMappaturaPage");
        }

        #region Canvas e Disegno

        private void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            // Draw bitmap
            if (bitmap != null)
            {
                // Scale and offsets place the bitmap in the canvas; with adjustedX 20, scale 0.5
                // and width 800 the picture spans x 20 to 420.
                conversionInfo = AttachHelper.GetConversionInfo(bitmap, canvasView);
                float bmpwidth = conversionInfo.adjustedX + conversionInfo.scale * bitmap.Width;
                float bmpHeight = conversionInfo.adjustedY + conversionInfo.scale * bitmap.Height;
                SKRect rect = new SKRect(conversionInfo.adjustedX, conversionInfo.adjustedY, bmpwidth, bmpHeight);
                canvas.DrawBitmap(bitmap, rect);

                // Draw touched point
                if (puntoNC != null)
                {
                    float x = touchedPoint.X;
                    float y = touchedPoint.Y;

                    // Ignore off-picture touches
                    if (x >= conversionInfo.adjustedX && x <= bmpwidth && y >= conversionInfo.adjustedY && y <= bmpHeight)
                        canvas.DrawCircle(touchedPoint.X, touchedPoint.Y, GrandezzaPunti, puntoNC);
                }
            }
        }

        private void OnTouch(object sender, SKTouchEventArgs e)
        {
            // Only a release records a point; other non-mouse actions such as press or move clear
            // it, so nothing shows during a finger drag, while mouse hover leaves the point in
            // place.
            if (e.ActionType == SKTouchAction.Released)
            {
                // Ignore off-picture touches
                if (bitmap == null
                    || e.Location.X < conversionInfo.adjustedX || e.Location.X > conversionInfo.adjustedX + conversionInfo.scale * bitmap.Width
                    || e.Location.Y < conversionInfo.adjustedY || e.Location.Y > conversionInfo.adjustedY + conversionInfo.scale * bitmap.Height)
                {
                    e.Handled = true;
                    return;
                }
                touchedPoint = e.Location;
                // Direction 0 writes the canvas point into the model's X and Y.
                ConvertiCoordinate(touchedPoint, 0);
                puntoNC = new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    Color = SKColor.Parse(Modello.StatoDettaglio.ColoreStatoNC),
                    StrokeWidth = 1 // Aggiunto per evitare crash iOS 19/12/2020
                };
            }
            else if (e.DeviceType != SKTouchDeviceType.Mouse)
            {
                puntoNC = null;
            }
            e.Handled = true;
            ((SKCanvasView)sender).InvalidateSurface();
        }
        private async void DisegnaMappatura()
        {
            // Runs one second after OnAppearing, so the conversion uses the bitmap and canvas size
            // present at that moment.
            await Task.Delay(1000);
            // Direction 1 rebuilds touchedPoint from the model's stored X and Y.
            ConvertiCoordinate(touchedPoint, 1);
            puntoNC = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = SKColor.Parse(Modello.StatoDettaglio.ColoreStatoNC),
                StrokeWidth = 1 // Aggiunto per evitare crash iOS 19/12/2020
            };
            canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Direction 0 divides the canvas point by the divisors; any other value multiplies the
        /// model values back. With divisors 400 and 300, a touch at (200, 150) stores 0.5 and 0.5,
        /// and converting back gives (200, 150).
        /// </summary>
        private void ConvertiCoordinate(SKPoint point, int direction)
        {
            var (xDivisor, yDivisor) = AttachHelper.GetConversionPoint(bitmap, canvasView);
            if (direction == 0)
            {
                Modello.X = point.X / xDivisor;
                Modello.Y = point.Y / yDivisor;
            }
            else
            {
                touchedPoint = new SKPoint
                {
                    X = Modello.X * xDivisor,
                    Y = Modello.Y * yDivisor
                };
            }
        }

        private void SaveImageButton_Clicked(object sender, EventArgs e)
        {
            if (bitmap == null)
                return;
            // The image is disposed when this block ends, right after the command has been
            // executed with the encoded stream.
            using (SKImage img = SKImage.FromBitmap(bitmap))
            {
                Stream imgStreamContent = img.Encode().AsStream();
                Modello.SaveAttachCommand.Execute(imgStreamContent);
            }
        }
        #endregion
    }
}
