using System;
using System.Linq;

using Xamarin.Forms;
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
        public ConvalidaPage()
        {
            InitializeComponent();

	       //Abilita Inizialmente il sollevamento del problema
          this.ConvalidaViewModel.HasProblem = true;

		/**** GESTIONE SALVATAGGIO AUTOMATICO ALLA CHIUSURA ****/

			//DEFINIZIONE DEL METODO CHE VERRA' UTIZZATO PER IL SALVATAGGIO E LA CHIUSURA AUTOMATICA
			var operazioneSalvataggio = new Action (async () => 
				await this.ConvalidaViewModel.SaveAndCloseAudit ());

			var operazioneSolaChiusura = new Action(async () =>
				await this.ConvalidaViewModel.CloseAudit());
			
			// Automatic closing applies only when the setting is on and either closing on
			// signature is allowed or the audit is local; otherwise no close action is assigned.
			if (AppSettingsManager.Settings.ChiusuraAutozDatiEnabled
				&& ( AppSettingsManager.Settings.ChiudiAuditFirmaEnabled || this.ConvalidaViewModel.isLocalAudit ) ) {
				
				//IMPOSTAZIONE DEL METODO COSTRUITO COME AZIONE DA ESEGUIRE SULLA CHIUSURA AUTOMATICA
				if(AppSettingsManager.Settings.SalvataggioAutoEnabled){
					this.ConvalidaViewModel.SaveAndCloseAuditAction = operazioneSalvataggio;
				}else{
					this.ConvalidaViewModel.SaveAndCloseAuditAction = operazioneSolaChiusura;
				}

			}
        }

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
                Style = (Style)GetStaticResource("ImageTitleViewStyle")
            };
            headerImage.SetBinding(CachedImage.SourceProperty, "Audit.Immagine");
            headerImage.Transformations.Add(new CircleTransformation());

            var bloccoApp1Label = new Label
            {
                MaxLines = 1,
                Style = (Style)GetStaticResource("LabelSubHeaderStyle")
            };
            bloccoApp1Label.SetBinding(Label.TextProperty, "Audit.BloccoApp1");

            var bloccoApp4Label = new Label
            {
                MaxLines = 1,
                Style = (Style)GetStaticResource("LabelSubHeaderBigStyle")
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
                Style = (Style)GetStaticResource("StackLayoutTitleViewStyle")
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

            var groupHeaderLoader = new GroupHeaderTemplateLoader { root = this };
            listView.GroupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { listView.GroupHeaderTemplate, listView, content, pageLayout, this };

            var domandaLoader = new DomandaTemplateLoader { root = this };
            listView.ItemTemplate = new DataTemplate(domandaLoader.LoadDataTemplate);
            domandaLoader.parentValues = new object[] { listView.ItemTemplate, listView, content, pageLayout, this };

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

            var firmaLoader = new FirmaTemplateLoader { root = this };
            firmeListView.ItemTemplate = new DataTemplate(firmaLoader.LoadDataTemplate);
            firmaLoader.parentValues = new object[] { firmeListView.ItemTemplate, firmeListView, firmeLayout, pageLayout, this };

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
        }

        private object GetStaticResource(string key)
        {
            // A key missing from the page resources falls back to the application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        //Per salvare l'Audit a inizio Convalida se uscisse
		protected override bool OnBackButtonPressed() {
			ConvalidaViewModel.Audit.IsCompleted = true;
			ConvalidaViewModel.Audit.IsCompletedByNetwork = ConvalidaViewModel.Audit.IsCompletedByNetwork;
            ConvalidaViewModel.Audit.SyncMode = ConvalidaViewModel.NetworkOperationOption;

            ConvalidaViewModel.SaveAudit();
            // Returning false lets the normal back navigation continue after the audit is marked
            // completed and saved.
            return false;

        }

        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            // Groups start expanded once the list has items, because the grouped questions are
            // meant to stay open on this screen.
            this.listView.ExpandAll();
        }

		private void ListView_GroupExpanding(object sender, GroupExpandCollapseChangingEventArgs e)
		{
			// Re-expanding every group whenever one starts expanding keeps the question list fully
			// open, so the user never sees a partly collapsed list.
			this.listView.ExpandAll();
		}
    }
}
