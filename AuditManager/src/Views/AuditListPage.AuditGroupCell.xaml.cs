/*
 * Builds, in code, the list cell for one group of audits. Each cell has a header showing the
 * group's status image and a bold "status (count)" label, followed by a horizontal Syncfusion list
 * of that group's audits. The cell's bindings resolve against the group item, which must expose
 * Immagine, DescStato, ContaAudit, InnerListHeight and Audits. A tap runs the page view model's
 * SelectedItemCommand, and a long press changes selection through ListView_SelectionChanged.
 * Colours and the converter come from GetTemplateResource, which checks the page's resources
 * before the application's.
 */
using AuditManager.Behaviors;
using AuditManager.Controls;
using AuditManager.ViewModels;
using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class AuditListPage : BasePage
    {
        private ViewCell CreateAuditGroupCell()
        {
            var container = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 15),
                BackgroundColor = (Color)GetTemplateResource("AppBackgroundColor")
            };

            var header = new StackLayout
            {
                Padding = new Thickness(20, 0, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var statusImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            statusImage.SetBinding(CachedImage.SourceProperty, "Immagine");
            header.Children.Add(statusImage);

            var statusText = new FormattedString();
            var statusSpan = new Span();
            statusSpan.SetBinding(Span.TextProperty, "DescStato");
            // The spans combine into one line of text; for example, DescStato "Open" and
            // ContaAudit 3 show as "Open (3)".
            statusText.Spans.Add(statusSpan);
            statusText.Spans.Add(new Span { Text = " (" });
            var countSpan = new Span();
            countSpan.SetBinding(Span.TextProperty, "ContaAudit");
            statusText.Spans.Add(countSpan);
            statusText.Spans.Add(new Span { Text = ")" });

            var statusLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)GetTemplateResource("DarkTextColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FormattedText = statusText
            };
            header.Children.Add(statusLabel);
            container.Children.Add(header);

            var auditsList = new ExtendedListView
            {
                ItemSize = 200,
                ItemSpacing = new Thickness(2),
                Orientation = Orientation.Horizontal,
                SelectionGesture = TouchGesture.Hold,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect
            };
            // The list's height is taken from the group's InnerListHeight rather than from its own
            // content.
            auditsList.SetBinding(VisualElement.HeightRequestProperty, "InnerListHeight");
            auditsList.SetBinding(SfListView.ItemsSourceProperty, "Audits", BindingMode.TwoWay);
            auditsList.SelectionChanged += ListView_SelectionChanged;

            var itemTappedBehavior = new EventToCommandBehavior
            {
                Converter = (IValueConverter)GetTemplateResource("SfItemTappedEventArgsToItemTapped")
            };
            // The binding source is the page, so the command comes from the page's view model and
            // not from the group item that is the cell's BindingContext.
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.SelectedItemCommand", source: this));
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            auditsList.Behaviors.Add(itemTappedBehavior);

            auditsList.ItemTemplate = new DataTemplate(LoadAuditTemplate);
            // The list shows selected items with this separate template.
            auditsList.SelectedItemTemplate = new DataTemplate(LoadSelectedAuditTemplate);
            container.Children.Add(auditsList);

            return new ViewCell { View = container };
        }

        private object GetTemplateResource(string key)
        {
            // If neither the page nor the application defines the key, the application dictionary
            // lookup fails and nothing here catches it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
