/*
 * Builds the login screen in code. It registers a merged theme and implicit Entry and
 * SfTextInputLayout styles, and binds the page to a new LoginViewModel. It then places a
 * two-column form grid over a background image in one root grid. The environment and version
 * labels, the entries, their error flags and the login command all bind to that view model.
 * Colours and styles come from FindResource, texts from Translate, and field icons from
 * PlatformImage.
 */
using System.Collections.Generic;
using System.Net.Http;
using AuditManager.Services;
using AuditManager.Style;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;
using AuditManager.Extensions;
using Newtonsoft.Json;
using AuditManager.ViewModels;
using AuditManager.Models;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class LoginPage : BasePage
    {
        private Grid loginContainer;
        private CustomActivityIndicator Indicator;
        private StackLayout dataForm;
        /// <summary>
        /// Starts hidden and sits in the same grid cell as dataForm (row 2, both columns).
        /// </summary>
        private Label LabelWaiting;
        private Button ButtonLogin;
        private CachedImage logoFocusImage;
        private CachedImage logoClienteImage;

        /// <summary>
        /// After the fixed 25-unit header row and the Auto logo row, the three star rows share what
        /// is left in the ratio 0.4 : 0.4 : 0.2. For example, 500 remaining units give 200, 200 and
        /// 100.
        /// </summary>
        private void InitializeComponent()
        {
            var theme = new ResourceDictionary();
            theme.MergedDictionaries.Add(new MainTheme());
            Resources.Add(theme);

            var entryStyle = new Xamarin.Forms.Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 12d });
            entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = FindResource("PlaceholderColor") });
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = FindResource("WhiteColor") });

            var inputLayoutStyle = new Xamarin.Forms.Style(typeof(SfTextInputLayout));
            inputLayoutStyle.Setters.Add(new Setter { Property = SfTextInputLayout.ContainerBackgroundColorProperty, Value = Color.Transparent });
            inputLayoutStyle.Setters.Add(new Setter { Property = SfTextInputLayout.ContainerTypeProperty, Value = ContainerType.Filled });
            inputLayoutStyle.Setters.Add(new Setter { Property = SfTextInputLayout.ErrorColorProperty, Value = FindResource("LightRedColor") });
            inputLayoutStyle.Setters.Add(new Setter { Property = SfTextInputLayout.FocusedColorProperty, Value = FindResource("WhiteColor") });
            inputLayoutStyle.Setters.Add(new Setter { Property = SfTextInputLayout.UnfocusedColorProperty, Value = FindResource("WhiteColor") });

            var styles = new ResourceDictionary();
            styles.Add(entryStyle);
            styles.Add(inputLayoutStyle);
            Resources.Add(styles);

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new LoginViewModel();

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backgroundImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                Style = (Xamarin.Forms.Style)FindResource("LoginBackgroundImage")
            };
            Grid.SetColumnSpan(backgroundImage, 2);
            rootGrid.Children.Add(backgroundImage);

            loginContainer = new Grid
            {
                BackgroundColor = (Color)FindResource("LoginMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            loginContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            loginContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            loginContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            loginContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            loginContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) });
            loginContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
            loginContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var environmentLabel = new Label
            {
                Margin = new Thickness(10, 5),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            environmentLabel.SetBinding(Label.TextProperty, new Binding("AmbienteApp"));
            loginContainer.Children.Add(environmentLabel);

            var versionLabel = new Label
            {
                Margin = new Thickness(10, 5),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(versionLabel, 1);
            versionLabel.SetBinding(Label.TextProperty, new Binding("VersioneApp"));
            loginContainer.Children.Add(versionLabel);

            var headerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                InputTransparent = true,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(10) : new Thickness(10, 30)
            };
            Grid.SetRow(headerStack, 1);
            Grid.SetColumnSpan(headerStack, 2);

            Indicator = new CustomActivityIndicator
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            headerStack.Children.Add(Indicator);

            headerStack.Children.Add(new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("StringWelcomeTo"),
                TextColor = (Color)FindResource("WhiteColor")
            });

            headerStack.Children.Add(new Label
            {
                Margin = new Thickness(0),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("LabelUseCredentialsToLogin"),
                TextColor = (Color)FindResource("WhiteColor")
            });

            headerStack.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = (Color)FindResource("WhiteColor"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White
            });
            loginContainer.Children.Add(headerStack);

            dataForm = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = Device.Idiom == TargetIdiom.Phone ? new Thickness(20, 10) : new Thickness(30, 10)
            };
            Grid.SetRow(dataForm, 2);
            Grid.SetColumnSpan(dataForm, 2);

            var userNameLayout = new SfTextInputLayout
            {
                ErrorText = Translate("UserNameErrorMessage"),
                Hint = Translate("StringUserName"),
                LeadingView = new CachedImage { Source = PlatformImage("icon_input_mail.png") },
                HintLabelStyle = new LabelStyle { FontSize = 10 },
                HelperLabelStyle = new LabelStyle { FontSize = 10 },
                ErrorLabelStyle = new LabelStyle { FontSize = 10 }
            };
            userNameLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("Login.HasErrorEmail"));
            var userNameEntry = new Entry
            {
                Keyboard = Keyboard.Text,
                Placeholder = Translate("EnterUsername"),
                ReturnType = ReturnType.Next
            };
            userNameEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            userNameEntry.SetBinding(Entry.TextProperty, new Binding("Login.Email", BindingMode.TwoWay));
            userNameLayout.InputView = userNameEntry;
            dataForm.Children.Add(userNameLayout);

            var passwordLayout = new SfTextInputLayout
            {
                EnablePasswordVisibilityToggle = true,
                ErrorText = Translate("PasswordErrorMessage"),
                Hint = Translate("StringPassword"),
                LeadingView = new CachedImage { Source = PlatformImage("icon_input_password.png") },
                HintLabelStyle = new LabelStyle { FontSize = 10 },
                HelperLabelStyle = new LabelStyle { FontSize = 10 },
                ErrorLabelStyle = new LabelStyle { FontSize = 10 }
            };
            passwordLayout.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("Login.HasErrorPassword"));
            var passwordEntry = new Entry
            {
                IsPassword = true,
                Placeholder = Translate("EnterPassword"),
                ReturnType = ReturnType.Done
            };
            passwordEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            passwordEntry.SetBinding(Entry.TextProperty, new Binding("Login.Password"));
            passwordLayout.InputView = passwordEntry;
            dataForm.Children.Add(passwordLayout);
            loginContainer.Children.Add(dataForm);

            LabelWaiting = new Label
            {
                Margin = new Thickness(5),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Text = Translate("LabelAppSyncing"),
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(LabelWaiting, 2);
            Grid.SetColumnSpan(LabelWaiting, 2);
            loginContainer.Children.Add(LabelWaiting);

            ButtonLogin = new Button
            {
                Margin = new Thickness(10),
                BackgroundColor = (Color)FindResource("LoginButtonColor"),
                CornerRadius = 20,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("StringLogin"),
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 300
            };
            Grid.SetRow(ButtonLogin, 3);
            Grid.SetColumnSpan(ButtonLogin, 2);
            ButtonLogin.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
            loginContainer.Children.Add(ButtonLogin);

            logoFocusImage = new CachedImage
            {
                Margin = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MinimumWidthRequest = 100,
                Style = (Xamarin.Forms.Style)FindResource("LogoFocusImage"),
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            Grid.SetRow(logoFocusImage, 4);
            Grid.SetColumnSpan(logoFocusImage, 2);
            loginContainer.Children.Add(logoFocusImage);

            logoClienteImage = new CachedImage
            {
                Margin = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                MinimumWidthRequest = 100,
                Style = (Xamarin.Forms.Style)FindResource("LogoClienteImage"),
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            Grid.SetRow(logoClienteImage, 4);
            Grid.SetColumn(logoClienteImage, 1);
            loginContainer.Children.Add(logoClienteImage);

            rootGrid.Children.Add(loginContainer);
            Content = rootGrid;
        }

        private object FindResource(string key)
        {
            // Page resources are checked before application resources, so a key defined on this
            // page overrides the app-wide one. Theme and styles must be added to Resources before
            // any lookup that needs them.
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key throws instead of returning null, matching how a XAML StaticResource
            // fails.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private static string Translate(string key)
        {
            // ProvideValue is given a null service provider, so this only works while
            // TranslateExtension never reads it.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static ImageSource PlatformImage(string fileName)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    return ImageSource.FromFile(fileName);
                // UWP looks the file up under an Images folder, so "icon_input_mail.png" becomes
                // "Images/icon_input_mail.png".
                case Device.UWP:
                    return ImageSource.FromFile("Images/" + fileName);
                // Other platforms get no icon; the input layout then shows no leading image.
                default:
                    return null;
            }
        }
    }
}
