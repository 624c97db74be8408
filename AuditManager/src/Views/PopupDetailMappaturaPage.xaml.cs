/*
 * Shows an image attachment as a map with one coloured dot per recorded detail, and copies a
 * detail's texts into the bound attachment model when its dot is touched. The constructor decodes
 * the image file and sizes the canvas. On each appearance the details are loaded from the
 * database, the scale and offset triple is obtained for the canvas, a dot is built per detail, and
 * a redraw is requested. Painting draws the bitmap and then the dots, while touches are mapped
 * back into image coordinates to find a detail. The IsPointClicked flag is set by touches, read by
 * the tap handler and cleared on disappearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class PopupDetailMappaturaPage : PopupPage
    {

        private int IdAudit { get; set; }
        private string Mappa { get; set; }
        private AuditAllegati Modello { get; set; }
        /// <summary>
        /// Null when decoding fails. Painting, dot building and hit testing all check it first.
        /// </summary>
        private SKBitmap bitmap;
        /// <summary>
        /// Holds the scale, the left offset and the top offset, in that order. It stays all zero
        /// until GetDettagli fills it, and OnTouch uses that zero scale to ignore early touches.
        /// </summary>
        private (float, float, float) conversionInfo;
        private ObservableCollection<ViewListaLavori> listaDettagli;
        /// <summary>
        /// Replacing the collection raises OnPropertyChanged so bindings see the new instance.
        /// </summary>
        public ObservableCollection<ViewListaLavori> ListaDettagli
        {
            get
            {
                return listaDettagli;
            }
            set
            {
                listaDettagli = value;
                OnPropertyChanged(nameof(ListaDettagli));
            }

        }
        /// <summary>
        /// One entry per detail that has a dot, drawn on every paint.
        /// </summary>
        private List<Pallino> ListaPallini { get; set; }
        private int GrandezzaPunti { get; set; }
        public PopupDetailMappaturaPage(AuditAllegati allegato)
        {
            InitializeComponent();
            Modello = allegato;
            Mappa = allegato.NomeAllegato;
            IdAudit = allegato.IdAudit;
            listaDettagli = new ObservableCollection<ViewListaLavori>();
            ListaPallini = new List<Pallino>();

            BindingContext = Modello;

            using (var stream = System.IO.File.OpenRead(Modello.PathAllegato))
                if (stream != null)
                    bitmap = SKBitmap.Decode(stream);
            
            // This value is both the dot radius and the hit tolerance used by OnTouch.
            GrandezzaPunti = Device.RuntimePlatform == "UWP" ? 5 : 10;

            var displayInfo = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
           
            // The canvas takes two fifths of the display height, converted from pixels to
            // device-independent units.
            canvasView.HeightRequest = (displayInfo.Height / displayInfo.Density / 5) * 2; 
        }
        async Task GetDettagli()
        {
            var dati = App.Database.GetListRisposteDettaglioFromMappatura(IdAudit, Mappa);

            ListaDettagli = new ObservableCollection<ViewListaLavori>(dati);
            
            await Task.Delay(500);
            
            // This must run before the dots are built, because DisegnaMappatura converts
            // coordinates with conversionInfo.
            conversionInfo = AttachHelper.GetConversionInfo(bitmap, canvasView);

            foreach (var i in ListaDettagli)
            {
                DisegnaMappatura(i.CoordinataX, i.CoordinataY, i.ColoreDettaglio);
            }
            
            // Requests a PaintSurface call so the new dots appear.
            canvasView.InvalidateSurface();
        }
        void DisegnaMappatura(decimal? coordinataX, decimal? coordinataY, string coloreDettaglio)
        {
            if (bitmap != null)
            {
                // Direction 0 maps image coordinates to canvas coordinates.
                var conversion = ConvertiCoordinate(0, (float)coordinataX, (float)coordinataY);

                var cerchio = new SKPoint { X = conversion.Item1, Y = conversion.Item2 };

                var disegno = new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    Color = SKColor.Parse(coloreDettaglio),
                    StrokeWidth = 1
                };

                // The paint and the point are kept together so each dot keeps its own colour when
                // redrawn.
                var pallino = new Pallino { Disegno = disegno, Punto = cerchio };

                ListaPallini.Add(pallino);
            }
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // A touch that hits a dot sets IsPointClicked, so the popups close only when no detail
            // was selected.
            if (!Modello.IsPointClicked)
                await PopupNavigation.Instance.PopAllAsync(true);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await GetDettagli();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the flag means the next opening does not start with a selection still
            // marked.
            Modello.IsPointClicked = false;
        }
        
        #region Methods

        // ### Overrideable methods for Animations ###

        protected override void OnAppearingAnimationBegin() => base.OnAppearingAnimationBegin();
        protected override void OnAppearingAnimationEnd() => base.OnAppearingAnimationEnd();
        protected override void OnDisappearingAnimationBegin() => base.OnDisappearingAnimationBegin();
        protected override void OnDisappearingAnimationEnd() => base.OnDisappearingAnimationEnd();
        protected override Task OnAppearingAnimationBeginAsync() => base.OnAppearingAnimationBeginAsync();
        protected override Task OnAppearingAnimationEndAsync() => base.OnAppearingAnimationEndAsync();
        protected override Task OnDisappearingAnimationBeginAsync() => base.OnDisappearingAnimationBeginAsync();
        protected override Task OnDisappearingAnimationEndAsync() => base.OnDisappearingAnimationEndAsync();

        // can be used for navigation / pop prevention
        protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();
        // can be used for things like only close when click outside popup bounds
        protected override bool OnBackgroundClicked() => base.OnBackgroundClicked();
        #endregion
        #region PlanLato
        void SKCanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            // Clears the previous frame so old dots do not remain.
            canvas.Clear();

            if (bitmap != null)
            {
                // For example, a scale of 0.5, offsets (10, 20) and a 400×300 bitmap give the
                // rectangle (10, 20, 210, 170).
                var right = conversionInfo.Item2 + conversionInfo.Item1 * bitmap.Width;
                var bottom = conversionInfo.Item3 + conversionInfo.Item1 * bitmap.Height;

                SKRect rect = new SKRect(conversionInfo.Item2, conversionInfo.Item3, right, bottom);

                // Disegna l'immagine
                canvas.DrawBitmap(bitmap, rect);

                // Disegna i Pallini
                foreach (var i in ListaPallini)
                    // Disegna i pallini
                    canvas.DrawCircle(i.Punto, GrandezzaPunti, i.Disegno);
            }
        }
        (float, float) ConvertiCoordinate(int direction, float coordinataX, float coordinataY)
        {
            float puntoX;
            float puntoY;

            // With a scale of 0.5 and offsets (10, 20), direction 0 maps the image point (100, 40)
            // to (60, 40). The other direction maps (60, 40) back to (100, 40).
            if (direction == 0)
            {
                puntoX = conversionInfo.Item2 + conversionInfo.Item1 * coordinataX;
                puntoY = conversionInfo.Item3 + conversionInfo.Item1 * coordinataY;
            }
            else
            {
                // Direction 1 divides by the scale, so a scale of zero gives infinities; OnTouch
                // ignores touches until a scale is known.
                puntoX = (coordinataX - conversionInfo.Item2) / conversionInfo.Item1;
                puntoY = (coordinataY - conversionInfo.Item3) / conversionInfo.Item1;
            }
            return (puntoX, puntoY);
        }
        void OnTouch(object sender, SKTouchEventArgs e)
        {
            if (e.ActionType == SKTouchAction.Released && conversionInfo.Item1 != 0)
            {
                var punto = e.Location;
                var conversion = ConvertiCoordinate(1, punto.X, punto.Y);
                // The point is converted to decimal so it can be compared with the details'
                // decimal? coordinates. A null coordinate makes each lifted comparison false, so
                // that detail never matches.
                var puntoX = (decimal)conversion.Item1;
                var puntoY = (decimal)conversion.Item2;

                // A detail matches when both of its coordinates lie within GrandezzaPunti of the
                // touch point, as a square rather than a circle. With a tolerance of 10 and a
                // touch at (100, 40), X must be in 90–110 and Y in 30–50. The first match in list
                // order wins.
                var dato = ListaDettagli.Where(w => w.CoordinataX >= (puntoX - GrandezzaPunti) && w.CoordinataX <= (puntoX + GrandezzaPunti) && w.CoordinataY >= (puntoY - GrandezzaPunti) && w.CoordinataY <= (puntoY + GrandezzaPunti)).FirstOrDefault();

                if (dato != null)
                {
                    // Setting the flag first keeps the tap handler from closing the popups while
                    // the detail's texts are shown.
                    Modello.IsPointClicked = true;
                    Modello.TestoDomanda = dato.TestoDomanda;
                    Modello.TestoDettaglio = dato.Testo;
                    Modello.DescMacro1 = dato.DescMacro1;
                    Modello.DescMacro2 = dato.DescMacro2;
                    Modello.DescMacro3 = dato.DescMacro3;
                    Modello.DescMacro4 = dato.DescMacro4;
                    Modello.DescMacro5 = dato.DescMacro5;
                    Modello.DescAttr1 = dato.DescAttr1;
                    Modello.DescAttr2 = dato.DescAttr2;
                    Modello.DescAttr3 = dato.DescAttr3;
                    Modello.DescAttr4 = dato.DescAttr4;
                    Modello.DescAttr5 = dato.DescAttr5;
                    Modello.DescStatoNc = dato.DescStatoNc;
                    Modello.DataPrevistaRisoluzioneString = dato.DataPrevistaRisoluzioneString;
                    Modello.Nota = dato.Nota;
                }
                else
                    Modello.IsPointClicked = false;
            }
            // Every touch action is marked handled so SkiaSharp keeps delivering the later events,
            // including the Released action that this handler acts on.
            e.Handled = true;
        }
        #endregion
    }
}
