/*
 * Builds the data template for attachment buttons, where each bound item supplies a command, an
 * image and a caption that are shown as a tappable image above its text.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;
using Syncfusion.XForms.ComboBox;
using Plugin.AudioRecorder;
using AuditManager.Services;
using AuditManager.Controls;
using FFImageLoading.Transformations;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;
using AuditManager.Models;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.Media;
using Newtonsoft.Json;
using Syncfusion.SfBusyIndicator.XForms;
using AuditManager.Helpers;
using AuditManager.ViewModels;
using AuditManager.Interfaces;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace AuditManager.Views
{
    /// <summary>
    /// Pagina di dettaglio dato verifica
    /// </summary>
    /// <seealso cref="BasePage" />

    public partial class DettaglioConEvidenzaPage : BasePage
	{

        #region private function

        /// <summary>
        /// Template del bottone allegato: immagine con comando e testo sotto
        /// </summary>
        private DataTemplate CreaTemplateBottoneAllegato()
        {
            // The lambda runs each time the template is applied, so every item gets its own
            // layout, button and label instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var contenitore = new StackLayout();
                // Dynamic resources resolve the style from the resource dictionaries at runtime
                // and follow it if the resource is replaced.
                contenitore.SetDynamicResource(VisualElement.StyleProperty, "StackLayoutTemplateAttachStyle");

                var bottone = new ImageButton();
                // Bindings read the item's BindingContext, so each item must expose ButtonCommand,
                // ButtonImage and TestoBottone.
                bottone.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
                bottone.SetBinding(ImageButton.SourceProperty, "ButtonImage");
                bottone.SetDynamicResource(VisualElement.StyleProperty, "AttachButtonStyle");
                contenitore.Children.Add(bottone);

                // Added after the button, so the caption stacks beneath the image unless the style
                // changes orientation.
                var etichetta = new Label();
                etichetta.SetDynamicResource(VisualElement.StyleProperty, "LabelButtonStyle");
                etichetta.SetBinding(Label.TextProperty, "TestoBottone");
                contenitore.Children.Add(etichetta);

                return contenitore;
            });
        }

        #endregion
    }

}
