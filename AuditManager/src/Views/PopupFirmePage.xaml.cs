/*
 * Shows a popup with a Syncfusion image editor where a signature is drawn by hand, or picked from
 * a footer submenu when the model lists persons with stored signatures. The constructor binds the
 * ConvalidaFirmaItem model, hides most built-in toolbar items and adds a pen button plus the
 * optional upload menu. OnAppearing locks the current orientation, re-arms the pen after a delay
 * and records a start time; OnDisappearing unlocks orientation and passes that time and the audit
 * id to DispatcherTimerEnd. Picking a stored signature copies its file to the attachment path,
 * fills the model's image, icon and text colour and closes the top popup, while an editor reset
 * puts those fields back to the empty-signature state.
 */
using AuditManager.Behaviors;
using AuditManager.Data;
using AuditManager.Extensions;
using AuditManager.Helpers;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class PopupFirmePage : PopupPage
    {
        #region Models
        /// <summary>
        /// Same instance as BindingContext, so the selection and reset handlers write to the object
        /// the XAML binds to.
        /// </summary>
        ConvalidaFirmaItem Modello { get; set; }

        /// <summary>
        /// Set in OnAppearing and read back in OnDisappearing to close the timing started there.
        /// </summary>
        public DateTimeOffset StartTime { get; set; }
        #endregion

        #region Constructors
        public PopupFirmePage(ConvalidaFirmaItem parametro)
        {
            InitializeComponent();

            Modello = parametro;
            BindingContext = Modello;

            // All names go in one comma-separated string, and every listed built-in item is
            // hidden.
            editor.SetToolbarItemVisibility("Text,Shape,Transform,Undo,Redo,StrokeThickness,Opacity,Path", false);

            var assembly = typeof(PopupFirmePage).Assembly;

            // The name "CustomPath" is matched literally in ToolbarSettings_ToolbarItemSelected to
            // re-arm the pen; the icon is an embedded resource of this assembly.
            editor.ToolbarSettings.ToolbarItems.Add(new FooterToolbarItem() { Name = "CustomPath", Icon = ImageSource.FromResource("AuditManager.PenIcon.png", assembly) });

            // With no persons the upload menu is left out entirely.
            if (Modello.FirmeAuditPersone.Count > 0)
            {
                var intermediate = new FooterToolbarItem();

                intermediate.Text = AppResources.StringLoadFirma;
                intermediate.Name = "UploadFirma";
                intermediate.SubItems = new System.Collections.ObjectModel.ObservableCollection<Syncfusion.SfImageEditor.XForms.ToolbarItem>();

                foreach (var item in Modello.FirmeAuditPersone)
                    intermediate.SubItems.Add(new CustomToolbarItem() { Name = item.NomeCognome, Text = item.NomeCognome, IdPersona = item.IdPersona, Firma = item.Firma });

                editor.ToolbarSettings.ToolbarItems.Add(intermediate);
            }
        }
        #endregion

        #region Overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Any orientation other than Landscape, including unknown values, falls through to a
            // portrait lock.
            if (CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.Landscape)
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Landscape);
            else
                CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);

            // Not awaited: with true the method waits 500 ms before adding the pen shape.
            PreselectPath(true);

            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            // Releases the lock taken in OnAppearing.
            CrossDeviceOrientation.Current.UnlockOrientation();

            base.OnDisappearing();

            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.IdAudit, nameof(PopupFirmePage));
        }

        protected override void OnAppearingAnimationBegin() { base.OnAppearingAnimationBegin(); }
        protected override void OnAppearingAnimationEnd() { base.OnAppearingAnimationEnd(); }
        protected override void OnDisappearingAnimationBegin() { base.OnDisappearingAnimationBegin(); }
        protected override void OnDisappearingAnimationEnd() { base.OnDisappearingAnimationEnd(); }
        protected override Task OnAppearingAnimationBeginAsync() { return base.OnAppearingAnimationBeginAsync(); }
        protected override Task OnAppearingAnimationEndAsync() { return base.OnAppearingAnimationEndAsync(); }
        protected override Task OnDisappearingAnimationBeginAsync() { return base.OnDisappearingAnimationBeginAsync(); }
        protected override Task OnDisappearingAnimationEndAsync() { return base.OnDisappearingAnimationEndAsync(); }
        protected override bool OnBackButtonPressed() { return base.OnBackButtonPressed(); }
        protected override bool OnBackgroundClicked() { return base.OnBackgroundClicked(); }
        #endregion

        #region Private Methods
        /// <summary>
        /// Preseleziona il PEN in attesa che la pagina si serializzi.
        /// </summary>
        async void PreselectPath(bool dowait = false)
        {
            // Only the OnAppearing call waits; a tap on the pen button adds the shape at once.
            if (dowait)
                await Task.Delay(500);

            var pens = new PenSettings();

            pens.Color = Xamarin.Forms.Color.Black;
            pens.StrokeWidth = 5f;

            // Adding a Path shape with a black pen 5 wide starts freehand drawing.
            editor.AddShape(ShapeType.Path, pens);
        }

        /// <summary>
        /// Toolbars the settings_ toolbar item selected.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void ToolbarSettings_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
        {
            var itemname = e.ToolbarItem.Name;

            var idpersona = 0;
            var firma = string.Empty;

            // Only the upload submenu entries are CustomToolbarItem; for any other item idpersona
            // stays 0 and the signature branch is skipped.
            if (e.ToolbarItem is CustomToolbarItem)
            {
                idpersona = (e.ToolbarItem as CustomToolbarItem).IdPersona;
                firma = (e.ToolbarItem as CustomToolbarItem).Firma;
            }

            if (itemname.Equals("CustomPath"))
                PreselectPath();

            if (idpersona > 0)
            {
                try
                {
                    var fullPath = AttachHelper.SetAttachFullPath(Modello.IdAudit, Shared.Types.EnumTipoAllegato.ConvalidaFirma, Modello.Testo);

                    // An empty Firma still closes the popup but leaves the model unchanged.
                    if (!string.IsNullOrEmpty(firma))
                    {
                        // Overwrite is true, so choosing a signature again replaces an earlier
                        // copy at the same path.
                        System.IO.File.Copy(firma, fullPath, true);

                        Modello.Immagine = fullPath;
                        Modello.PathImmagine = fullPath;
                        Modello.Icona = FunctionsHelper.SetImageSource(Constants.ImmagineFirmaPiena);
                        Modello.ColoreTesto = FunctionsHelper.GetColorFromResource(Constants.ColoreNero);
                    }

                    // Closes the topmost popup, with a guard against a null or empty stack.
                    if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAsync();
                }
                catch (Exception exs)
                {
                    // Errors from building the path, copying or popping are logged under the item
                    // name and not rethrown; a failed copy leaves the model untouched.
                    await FunctionsHelper.Log(itemname, exs.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Editors the end reset.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        async void Editor_EndReset(object sender, EndResetEventArgs args)
        {
            await FunctionsHelper.Log(nameof(Editor_EndReset), string.Empty, true);

            // Reverses what a signature pick sets: empty path, null image, empty-signature icon
            // and white text.
            Modello.PathImmagine = string.Empty;
            Modello.Immagine = null;
            Modello.Icona = FunctionsHelper.SetImageSource(Constants.ImmagineFirmaVuota);
            Modello.ColoreTesto = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
        }
        #endregion
    }
}
