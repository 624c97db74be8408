/*
 * Shows a popup with a Syncfusion image editor used as a freehand signature pad, bound to a
 * CompletaAuditViewModel. The constructor hides most toolbar items and adds a single pen button.
 * OnAppearing locks the orientation, starts a timer and, after a short wait, puts the editor into
 * black freehand drawing. OnDisappearing unlocks the orientation, notifies the view model and
 * closes the timer using the audit id. Choosing the pen button or resetting the editor puts it
 * back into drawing mode, and a reset also clears the stored signature path.
 */
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;
using AuditManager.Helpers;
using AuditManager.ViewModels;

namespace AuditManager.Views
{
    public partial class PopupFirmaCompletamentoPage : PopupPage
    {
        /// <summary>
        /// Holds the view model passed to the constructor, which is also the BindingContext;
        /// OnDisappearing reads Modello.Audit.IdAudit from it.
        /// </summary>
        private CompletaAuditViewModel Modello { get; set; }
        /// <summary>
        /// Set in OnAppearing and passed back to DispatcherTimerEnd in OnDisappearing.
        /// </summary>
        public DateTimeOffset StartTime { get; set; }
        public PopupFirmaCompletamentoPage(CompletaAuditViewModel parametro)
        {
            InitializeComponent();
            // The comma-separated names listed here are hidden, which leaves only the custom pen
            // item added below.
            editor.SetToolbarItemVisibility("Text,Shape,Transform,Undo,Redo,StrokeThickness,Opacity,Path", false);
            // The icon is loaded as an embedded resource from the assembly that contains
            // PopupFirmePage.
            Assembly assembly = typeof(PopupFirmePage).Assembly;
            // The name "CustomPath" must match the string checked in
            // ToolbarSettings_ToolbarItemSelected, or choosing the pen does nothing.
            editor.ToolbarSettings.ToolbarItems.Add(new FooterToolbarItem
            {
                Name = "CustomPath",
                Icon = ImageSource.FromResource("AuditManager.PenIcon.png", assembly)
            });
            Modello = parametro;
            BindingContext = Modello;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An upside-down portrait orientation is kept as it is; every other orientation is
            // locked to landscape.
            if (CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.PortraitFlipped)
            {
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.PortraitFlipped);
            }
            else
            {
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Landscape);
            }
            // Passing true makes PreselectPath wait 500 ms before it adds the pen path.
            PreselectPath(true);
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            CrossDeviceOrientation.Current.UnlockOrientation();
            Modello.OnDisappearing();
            base.OnDisappearing();
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "PopupFirmaCompletamentoPage");
        }
        //Chiamato prima dell'apparizione della pagina popup.
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        //Chiamato dopo dell'apparizione della pagina popup.
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        //Chiamato prima della scomparsa della pagina popup.
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        //Chiamato dopo della scomparsa della pagina popup.
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        //Chiamato prima dell'apparizione della pagina popup (async).
        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        //Chiamato dopo dell'apparizione della pagina popup (async).
        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        //Chiamato prima della scomparsa della pagina popup (async).
        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        //Chiamato dopo della scomparsa della pagina popup (async).
        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        //Restituisce o imposta il comportamento quando si preme il pulsante indietro o l'hardware del desktop.
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        // Imposta il comportamento nel caso in cui l'utente fa clic al di fuori della pagina popup.
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
        /// <summary>
        /// Because this is async void, callers neither wait for it nor see its exceptions. With
        /// dowait false, the shape is added right away, before the method returns.
        /// </summary>
        async private void PreselectPath(bool dowait = false)
        {
            if (dowait)
            {
                await Task.Delay(500);
            }
            PenSettings pen = new PenSettings
            {
                Color = Color.Black,
                StrokeWidth = 5f
            };
            // Each call adds a new Path shape with a black pen of width 5, so selecting it again
            // always restores these pen settings.
            editor.AddShape(ShapeType.Path, pen);
        }
        private void ToolbarSettings_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
        {
            if (e.ToolbarItem.Name.Equals("CustomPath"))
            {
                PreselectPath();
            }
        }
        private async void Editor_EndReset(object sender, EndResetEventArgs args)
        {
            await FunctionsHelper.Log(nameof(Editor_EndReset), string.Empty, true);
            // Clears the saved signature so that an emptied canvas does not keep the old path in
            // the view model.
            Modello.PathFirma = string.Empty;
            // Drawing mode is entered again only after the log call above has finished.
            PreselectPath();
        }
    }
}
