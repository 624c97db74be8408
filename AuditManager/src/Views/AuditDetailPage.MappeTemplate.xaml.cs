/*
 * Builds the per-item template for a list on the audit detail page: a vertical stack holding a
 * label that reads "NomeAllegatoSemplice ( ContaDettagli )", then a cached image bound to Icona.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{	
	public partial class AuditDetailPage : BasePage
	{
		private DataTemplate LoadDataTemplate()
		{
			// The factory runs each time the template is instantiated, so every item gets its own
			// controls, bound to that item's BindingContext.
			return new DataTemplate(() =>
			{
				// Creat all controls
				var mainGrid = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				var spanNome = new Span();
				spanNome.SetBinding(Span.TextProperty, "NomeAllegatoSemplice");
				var spanConta = new Span();
				spanConta.SetBinding(Span.TextProperty, "ContaDettagli");
				// The StyleLabelItemTitle resource must exist in application resources when an
				// item is built.
				var lblAllegato = new Label()
				{
					VerticalOptions = LayoutOptions.Start,
					FormattedText = new FormattedString
					{
						Spans =
						{
							spanNome,
							new Span { Text = " ( " },
							spanConta,
							new Span { Text = " )" }
						}
					},
					Style = (Xamarin.Forms.Style)Application.Current.Resources["StyleLabelItemTitle"],
				};
				mainGrid.Children.Add(lblAllegato);

				var imageIcona = new FFImageLoading.Forms.CachedImage
				{
					HeightRequest = 200,
					HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
				};
				imageIcona.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Icona");

				mainGrid.Children.Add(imageIcona);

				return mainGrid;
			});
		}
	}
}
