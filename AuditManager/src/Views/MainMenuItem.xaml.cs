/*
 * A reusable menu entry view that has three bindable properties (text, image path and color) and
 * copies each new value onto the label and image declared in its XAML. Each property's change
 * callback casts the bindable back to this view and writes to the named child controls. The color
 * goes to both the label text and the image background.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class MainMenuItem : ContentView
    {
        public static readonly BindableProperty TestoProperty =
                BindableProperty.Create(nameof(Testo),
                                        typeof(string),
                                        typeof(MainMenuItem),
                                        string.Empty,
                                        BindingMode.OneWay,
                                        propertyChanged: TestoPropertyChanged);

        public string Testo
        {
            get { return GetValue(TestoProperty).ToString(); }
            set { SetValue(TestoProperty, value); }
        }

        private static void TestoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (MainMenuItem)bindable;
            control.label.Text = newValue.ToString();
        }

        public static readonly BindableProperty ImmagineProperty =
                BindableProperty.Create(nameof(Immagine),
                                        typeof(string),
                                        typeof(MainMenuItem),
                                        string.Empty,
                                        BindingMode.OneWay,
                                        propertyChanged: ImageSourcePropertyChanged);

        public string Immagine
        {
            get { return GetValue(ImmagineProperty).ToString(); }
            set { SetValue(ImmagineProperty, value); }
        }

        private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (MainMenuItem)bindable;
            // The string becomes an ImageSource through its implicit conversion from string, which
            // reads it as a file path or URI.
            control.image.Source = (ImageSource)newValue.ToString();
        }

        public static readonly BindableProperty ColoreProperty =
       BindableProperty.Create(nameof(Colore),
                               typeof(Color),
                               typeof(MainMenuItem),
                               Application.Current.Resources["DarkTextColor"],
                               BindingMode.OneWay,
                               propertyChanged: ColorePropertyChanged);

        public Color Colore
        {
            get { return (Color)GetValue(ColoreProperty); }
            set { SetValue(ColoreProperty, value); }
        }

        private static void ColorePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (MainMenuItem)bindable;
            control.label.TextColor = (Color)newValue;
            control.image.BackgroundColor = (Color)newValue;
        }



        public MainMenuItem()
        {
            // Builds the XAML tree that creates the label and image the callbacks write to.
            InitializeComponent();
        }
    }
}
