/*
 * Builds a checklist card view in code: an image with a colored strip over its lower edge, a row
 * of status-count badges on that strip, and a two-line bold title beneath. Every visual part is
 * bound by property name to whatever BindingContext the card receives. Styles, colors and the
 * converter are looked up first in the page's resources and then in the application's.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.ViewModels;
using Shiny;
using Acr.UserDialogs;
using AuditManager.Extensions;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class ChecklistPage : BasePage
    {
		public ChecklistPage(List<string> attivita = null)
        {
			InitializeComponent();
        }

		/// <summary>
		/// The card is an AbsoluteLayout with a fixed height of 200. Children added later are drawn
		/// on top of earlier ones, so the badges sit above the strip, and the strip sits above the
		/// image.
		/// </summary>
		private View CreateChecklistItemView()
		{
			AbsoluteLayout mainLayout = new AbsoluteLayout { HeightRequest = 200 };

			CachedImage image = new CachedImage { Aspect = Aspect.AspectFill };
			// With WidthProportional, a width of 1 means the full layout width, while the height
			// stays an absolute 165.
			AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0, 1, 165));
			AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.WidthProportional);
			image.SetBinding(CachedImage.SourceProperty, "ImmagineChecklist");
			mainLayout.Children.Add(image);

			BoxView box = new BoxView { VerticalOptions = LayoutOptions.End };
			// The strip's y of 135 plus its height of 30 ends at 165, so it covers the bottom 30
			// units of the image.
			AbsoluteLayout.SetLayoutBounds(box, new Rectangle(0, 135, 1, 30));
			AbsoluteLayout.SetLayoutFlags(box, AbsoluteLayoutFlags.WidthProportional);
			// If the converter resource is missing, the `as` cast yields null and the binding runs
			// unconverted.
			box.SetBinding(VisualElement.BackgroundColorProperty, "ColoreChecklist",
				converter: FindResource("StringToColor") as IValueConverter);
			mainLayout.Children.Add(box);

			StackLayout statusBadge = new StackLayout
			{
				Padding = 5,
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal,
				Spacing = 8,
				VerticalOptions = LayoutOptions.End
			};
			// The badge row reuses the strip's bounds so the badges line up over it.
			AbsoluteLayout.SetLayoutBounds(statusBadge, new Rectangle(0, 135, 1, 30));
			AbsoluteLayout.SetLayoutFlags(statusBadge, AbsoluteLayoutFlags.WidthProportional);
			// Each badge shows only while its visibility property is true, and it displays its
			// count property.
			statusBadge.Children.Add(CreateBadge(Color.FromHex("#20995D"), "BadgeOKVisibile", "NumeroOK"));
			statusBadge.Children.Add(CreateBadge(Color.FromHex("#991F1F"), "BadgeKOVisibile", "NumeroKO"));
			statusBadge.Children.Add(CreateBadge(Color.FromHex("#CCB629"), "BadgeNAVisibile", "NumeroNA"));
			statusBadge.Children.Add(CreateBadge(Color.FromHex("#20529A"), "BadgeNTVisibile", "NumeroNT"));
			statusBadge.Children.Add(CreateBadge(Color.FromHex("#333333"), "BadgeDVVisibile", "NumeroDV"));
			mainLayout.Children.Add(statusBadge);

			Label title = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				MaxLines = 2,
				VerticalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Start
			};
			// The title starts at y 170, which is 5 units below the image's bottom edge at 165.
			AbsoluteLayout.SetLayoutBounds(title, new Rectangle(5, 170, 1, 1));
			AbsoluteLayout.SetLayoutFlags(title, AbsoluteLayoutFlags.SizeProportional);
			object textColor = FindResource("DarkTextColor");
			// The text color is applied only when the resource exists and is a Color; otherwise
			// the label keeps its default.
			if (textColor is Color)
				title.TextColor = (Color)textColor;

			FormattedString titleText = new FormattedString();
			Span codeSpan = new Span();
			// OneTime reads the value once, so later changes to the code or description are not
			// reflected.
			codeSpan.SetBinding(Span.TextProperty, "CodCheckList", BindingMode.OneTime);
			titleText.Spans.Add(codeSpan);
			titleText.Spans.Add(new Span { Text = " - " });
			Span descriptionSpan = new Span();
			descriptionSpan.SetBinding(Span.TextProperty, "DescChecklist", BindingMode.OneTime);
			titleText.Spans.Add(descriptionSpan);
			title.FormattedText = titleText;
			mainLayout.Children.Add(title);

			return mainLayout;
		}

		private Frame CreateBadge(Color color, string visibleBinding, string textBinding)
		{
			Label badgeLabel = new Label { Style = FindResource("FrameLabelStyle") as Xamarin.Forms.Style };
			badgeLabel.SetBinding(Label.TextProperty, textBinding);

			Frame badge = new Frame
			{
				BackgroundColor = color,
				Style = FindResource("FrameStyle") as Xamarin.Forms.Style,
				Content = badgeLabel
			};
			badge.SetBinding(VisualElement.IsVisibleProperty, visibleBinding);
			return badge;
		}

		/// <summary>
		/// Returns null when neither the page nor the application defines the key.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
