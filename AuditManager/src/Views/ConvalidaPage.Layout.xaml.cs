/*
 * Builds the page's view tree in code: the questions list fills the top 80%, the signatures list
 * the bottom 20%, and a full-screen busy indicator is visible only while IsBusy is true.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfChart.XForms;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using AuditManager.Converters;
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.ViewModels;

namespace AuditManager.Views
{
    [XamlFilePath("Views\\Convalida\\ConvalidaPage.xaml")]
    public partial class ConvalidaPage : BasePage
    {
        private ConvalidaPage categoryPage;
        private StackLayout content;
        private SfListView listView;
        private SfBusyIndicator busyindicator;

        /// <summary>
        /// The converters are put in Resources first because both row templates look them up by
        /// key.
        /// </summary>
        private void InitializeComponent()
        {
            var pageLayout = new AbsoluteLayout();

            Resources = new ResourceDictionary
            {
                { "ListCountGroupHeader", new ListCountGroupHeaderConverter() },
                { "GroupItem", new GroupItemConverter() },
                { "BackgroundColorGroupHeader", new BackgroundColorGroupHeaderConverter() },
                { "FontGroupHeader", new FontGroupHeaderConverter() },
                { "BoolToImageGroupHeader", new BoolToImageGroupHeaderConverter() },
                { "IntToBoolGroupHeader", new IntToBoolGroupHeaderConverter() },
                { "IntToBoolSubGroupHeader", new IntToBoolSubGroupHeaderConverter() },
                { "IntToBool", new IntToBoolConverter() }
            };

            Title = (string)((IMarkupExtension)new TranslateExtension { Text = "StringConvalida" }).ProvideValue(null);
            BackgroundColor = (Color)GetStaticResource("WhiteColor");

            var headerImage = new CachedImage
            {
                Style = (Xamarin.Forms.Style)GetStaticResource("ImageTitleViewStyle")
            };
            headerImage.SetBinding(CachedImage.SourceProperty, "Audit.Immagine");
            headerImage.Transformations.Add(new CircleTransformation());

            var bloccoApp1Label = new Label
            {
                MaxLines = 1,
                Style = (Xamarin.Forms.Style)GetStaticResource("LabelSubHeaderStyle")
            };
            bloccoApp1Label.SetBinding(Label.TextProperty, "Audit.BloccoApp1");

            var bloccoApp4Label = new Label
            {
                MaxLines = 1,
                Style = (Xamarin.Forms.Style)GetStaticResource("LabelSubHeaderBigStyle")
            };
            bloccoApp4Label.SetBinding(Label.TextProperty, "Audit.BloccoApp4");

            var headerTextLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            headerTextLayout.Children.Add(bloccoApp1Label);
            headerTextLayout.Children.Add(bloccoApp4Label);

            var headerLayout = new StackLayout
            {
                BackgroundColor = (Color)GetStaticResource("SecondMainColor"),
                Style = (Xamarin.Forms.Style)GetStaticResource("StackLayoutTitleViewStyle")
            };
            headerLayout.Children.Add(headerImage);
            headerLayout.Children.Add(headerTextLayout);

            content = new StackLayout
            {
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 0.8));
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
            content.Children.Add(headerLayout);

            listView = new SfListView
            {
                Margin = new Thickness(0, 0, 0, 5),
                AllowGroupExpandCollapse = true,
                AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.GroupExpanding += ListView_GroupExpanding;
            listView.SetBinding(SfListView.ItemsSourceProperty, "ListaDomande");
            listView.Loaded += ListView_Loaded;

            listView.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
            listView.ItemTemplate = CreateDettaglioTemplate();

            content.Children.Add(listView);
            pageLayout.Children.Add(content);

            var firmeLayout = new StackLayout
            {
                BackgroundColor = (Color)GetStaticResource("SecondMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(firmeLayout, new Rectangle(0, 1, 1, 0.2));
            AbsoluteLayout.SetLayoutFlags(firmeLayout, AbsoluteLayoutFlags.All);

            var firmeListView = new SfListView
            {
                Margin = new Thickness(10, 5),
                AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.Height,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            firmeListView.SetBinding(SfListView.ItemsSourceProperty, "ListaFirmeDisponibili");

            firmeListView.ItemTemplate = new DataTemplate(new SignatureItemTemplate().LoadDataTemplate);

            firmeLayout.Children.Add(firmeListView);
            pageLayout.Children.Add(firmeLayout);

            busyindicator = new SfBusyIndicator();
            AbsoluteLayout.SetLayoutBounds(busyindicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyindicator, AbsoluteLayoutFlags.All);

            var busyTrigger = new Trigger(typeof(SfBusyIndicator))
            {
                Property = SfBusyIndicator.IsBusyProperty,
                Value = true
            };
            busyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            busyindicator.Triggers.Add(busyTrigger);

            var notBusyTrigger = new Trigger(typeof(SfBusyIndicator))
            {
                Property = SfBusyIndicator.IsBusyProperty,
                Value = false
            };
            notBusyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            busyindicator.Triggers.Add(notBusyTrigger);

            pageLayout.Children.Add(busyindicator);

            categoryPage = this;
            Content = pageLayout;

            // ConvalidaPage.DettaglioTemplate's row template finds the list by name, as in a XAML name scope.
            INameScope names = new NameScope();
            NameScope.SetNameScope(this, names);
            names.RegisterName(nameof(listView), listView);
        }
    }
}
