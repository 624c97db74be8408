/*
 * Builds in code a DataTemplate for list group headers. Each header is a vertical stack: a thin
 * separator sits above a horizontal row that holds an expand icon, the group key and the item
 * count in parentheses. Each view binds to a property of the group it shows (Level, IsExpand, Key,
 * Count), and converters turn those values into visibility, colours, images and fonts. Colours and
 * converters come from GetResource, which checks the page's resources before the application's.
 */
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.ViewModels;
using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ListaLavoriPage : BasePage
  {
    public ListaLavoriPage()
    {
      this.InitializeComponent();
    }

    private DataTemplate CreateGroupHeaderTemplate()
    {
      // The factory builds a fresh view tree with its own bindings each time it is invoked.
      return new DataTemplate(() =>
      {
        StackLayout root = new StackLayout
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.FillAndExpand
        };

        BoxView separator = new BoxView
        {
          BackgroundColor = (Color)this.GetResource("AppBackgroundColor"),
          HeightRequest = 5,
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.Start
        };
        // The separator's visibility follows the group level, so only levels the converter maps to
        // true show the gap between groups.
        separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Level", converter: (IValueConverter)this.GetResource("IntToBoolSubGroupHeader")));
        root.Children.Add(separator);

        StackLayout header = new StackLayout
        {
          Padding = new Thickness(20, 10),
          Orientation = StackOrientation.Horizontal
        };
        // Background colour follows the group level, so nested groups can be told apart.
        header.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Level", converter: (IValueConverter)this.GetResource("BackgroundColorGroupHeader")));

        CachedImage expandIcon = new CachedImage
        {
          Margin = new Thickness(0, 0, 10, 0),
          HeightRequest = 15,
          WidthRequest = 15,
          HorizontalOptions = LayoutOptions.Start,
          VerticalOptions = LayoutOptions.Center
        };
        // The icon image is chosen from the group's expand state and follows it as the bound value
        // changes.
        expandIcon.SetBinding(CachedImage.SourceProperty, new Binding("IsExpand", converter: (IValueConverter)this.GetResource("BoolToImageGroupHeader")));
        header.Children.Add(expandIcon);

        Label keyLabel = new Label
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.Center,
          TextColor = (Color)this.GetResource("DarkTextColor")
        };
        // Font is bound to the level, so the key text scales with nesting depth.
        this.ApplyGroupHeaderFont(keyLabel);
        keyLabel.SetBinding(Label.TextProperty, new Binding("Key"));
        header.Children.Add(keyLabel);

        StackLayout counter = new StackLayout
        {
          HorizontalOptions = LayoutOptions.End,
          Orientation = StackOrientation.Horizontal,
          VerticalOptions = LayoutOptions.Center
        };

        Label openLabel = new Label
        {
          Text = "(",
          TextColor = (Color)this.GetResource("DarkTextColor")
        };
        this.ApplyGroupHeaderFont(openLabel);
        counter.Children.Add(openLabel);

        Label countLabel = new Label
        {
          TextColor = (Color)this.GetResource("DarkTextColor")
        };
        this.ApplyGroupHeaderFont(countLabel);
        // The count sits between the separate "(" and ")" labels, so the three read as one
        // parenthesised number.
        countLabel.SetBinding(Label.TextProperty, new Binding("Count"));
        counter.Children.Add(countLabel);

        Label closeLabel = new Label
        {
          Text = ")",
          TextColor = (Color)this.GetResource("DarkTextColor")
        };
        this.ApplyGroupHeaderFont(closeLabel);
        counter.Children.Add(closeLabel);

        header.Children.Add(counter);
        root.Children.Add(header);

        return root;
      });
    }

    private void ApplyGroupHeaderFont(Label label)
    {
      // Attributes and size both go through the same converter, which must return a value fitting
      // each target property.
      label.SetBinding(Label.FontAttributesProperty, new Binding("Level", converter: (IValueConverter)this.GetResource("FontGroupHeader")));
      label.SetBinding(Label.FontSizeProperty, new Binding("Level", converter: (IValueConverter)this.GetResource("FontGroupHeader")));
    }

    private object GetResource(string key)
    {
      // Page resources take precedence over application resources with the same key.
      if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
        return value;
      if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        return value;
      // Null is returned when neither dictionary has the key. Keys that callers cast to Color must
      // exist, because null cannot be unboxed to a struct.
      return null;
    }
  }
}
