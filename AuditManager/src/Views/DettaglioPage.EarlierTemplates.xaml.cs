/*
 * Builds, in code, the item template for the detail page's answer list, where each row is a label
 * showing an answer's description and turning italic for placeholders. Colours and converters come
 * from a resource lookup that tries the page first and then the application.
 */
using System.Collections.Generic;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.Shared.Models;
using AuditManager.ViewModels.DettaglioVM;
using AuditManager.Views.Modali;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UE = AuditManager.Resources.Languages.UiResources;
using Xamarin.Essentials;
using AuditManager.Models.Enums;
using Color = Xamarin.Forms.Color;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioPage : BasePage
    {

        #region XAMUTILS
        public bool IsMetodoDelleEvidenze
        {
            // Only a null CurrentElementoAttributo falls back to false; a null BindingContext
            // throws, and so does a BindingContext of another type.
            get => ((DettaglioViewModel) BindingContext).CurrentElementoAttributo?.IsMetodoDelleEvidenze ?? false;
        }
        #endregion

        #region TEMPLATES
        private DataTemplate CreateRisposteDettaglioTemplate()
        {
            // Passing the factory rather than a built view makes the template create a fresh row
            // for each item, which takes that item as its binding context.
            return new DataTemplate(CreateRispostaDettaglioView);
        }

        private View CreateRispostaDettaglioView()
        {
            var descrizione = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)FindStaticResource("DarkTextColor"),
                VerticalOptions = LayoutOptions.Center
            };
            // The BoolToItalic converter is resolved once, when the row is built, and maps the
            // IsPlaceholder flag to the label's font attributes.
            descrizione.SetBinding(Label.FontAttributesProperty,
                new Binding("IsPlaceholder", converter: (IValueConverter)FindStaticResource("BoolToItalic")));
            descrizione.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

            return new StackLayout
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { descrizione }
            };
        }

        /// <summary>
        /// A page-level key shadows an application-level one of the same name. A key missing from
        /// both throws here instead of yielding null, so a misnamed resource fails at row creation.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
        #endregion

    }
}
