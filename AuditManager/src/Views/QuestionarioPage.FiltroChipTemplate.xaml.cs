/*
 * Builds in code the item template for a removable filter chip: a bordered row with the filter
 * name and an "x", where a tap anywhere on the border passes the chip's own item to the page view
 * model's remove command.
 */
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace AuditManager.Views
{
	public partial class QuestionarioPage : BasePage
	{
		private DataTemplate CreateFiltroChipTemplate()
		{
			return new DataTemplate(() =>
			{
				var removeTap = new TapGestureRecognizer();
				// The command comes from the element named "questionarioPage", because the chip's
				// own BindingContext is the filter item, not the view model.
				removeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RemoveChipCommand", source: FindByName("questionarioPage")));
				removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var nomeLabel = new Label
				{
					Margin = new Thickness(0d),
					FontSize = 12d,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = (Color)GetStaticResource("DarkRedColor"),
					VerticalOptions = LayoutOptions.Center
				};
				nomeLabel.SetBinding(Label.TextProperty, "NomeFiltro");

				var removeLabel = new Label
				{
					Margin = new Thickness(10d, 0d),
					FontSize = 12d,
					HorizontalOptions = LayoutOptions.End,
					Text = "x",
					TextColor = (Color)GetStaticResource("DarkRedColor"),
					VerticalOptions = LayoutOptions.Center
				};

				var content = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Center
				};
				content.Children.Add(nomeLabel);
				content.Children.Add(removeLabel);

				var border = new SfBorder
				{
					Style = (Xamarin.Forms.Style)GetStaticResource("BorderStyle"),
					Content = content
				};
				// The gesture sits on the border, so tapping the name removes the chip as well as
				// tapping the "x".
				border.GestureRecognizers.Add(removeTap);
				return border;
			});
		}

		private object GetStaticResource(string key)
		{
			// Page resources take priority, and the application's dictionary is used only when the
			// key is missing there.
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
