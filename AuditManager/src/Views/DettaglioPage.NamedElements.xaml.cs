using System.CodeDom.Compiler;
using AuditManager.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private BasePage addEditAnswerDetailPage;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout content;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private ScrollView scrollViewForm;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Editor entry1;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Editor entryTradotto;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Entry entry2;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Entry entry3;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Entry entry4;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelAttributo1;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi1;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelAttributo2;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi2;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelAttributo3;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi3;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelAttributo4;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi4;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi4Multi;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelAttributo5;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboAttributi5;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelStato;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.XForms.ComboBox.SfComboBox comboStati;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout panelRisoluzione;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Label labelDataPrevista;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Editor entryNote;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.ListView.XForms.SfListView listViewAllegati;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private AuditManager.Controls.CustomDatePicker picker;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator busyindicator;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private AbsoluteLayout attachmentMenu;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout stackLayoutAllegatiMenu;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Syncfusion.ListView.XForms.SfListView listViewAllegatiMenu;

        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(DettaglioPage));
            addEditAnswerDetailPage = this.FindByName<BasePage>("addEditAnswerDetailPage");
            content = this.FindByName<StackLayout>("content");
            scrollViewForm = this.FindByName<ScrollView>("scrollViewForm");
            entry1 = this.FindByName<Editor>("entry1");
            entryTradotto = this.FindByName<Editor>("entryTradotto");
            entry2 = this.FindByName<Entry>("entry2");
            entry3 = this.FindByName<Entry>("entry3");
            entry4 = this.FindByName<Entry>("entry4");
            panelAttributo1 = this.FindByName<StackLayout>("panelAttributo1");
            comboAttributi1 = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi1");
            panelAttributo2 = this.FindByName<StackLayout>("panelAttributo2");
            comboAttributi2 = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi2");
            panelAttributo3 = this.FindByName<StackLayout>("panelAttributo3");
            comboAttributi3 = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi3");
            panelAttributo4 = this.FindByName<StackLayout>("panelAttributo4");
            comboAttributi4 = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi4");
            comboAttributi4Multi = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi4Multi");
            panelAttributo5 = this.FindByName<StackLayout>("panelAttributo5");
            comboAttributi5 = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi5");
            panelStato = this.FindByName<StackLayout>("panelStato");
            comboStati = this.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboStati");
            panelRisoluzione = this.FindByName<StackLayout>("panelRisoluzione");
            labelDataPrevista = this.FindByName<Label>("labelDataPrevista");
            entryNote = this.FindByName<Editor>("entryNote");
            listViewAllegati = this.FindByName<Syncfusion.ListView.XForms.SfListView>("listViewAllegati");
            picker = this.FindByName<AuditManager.Controls.CustomDatePicker>("picker");
            busyindicator = this.FindByName<Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator>("busyindicator");
            attachmentMenu = this.FindByName<AbsoluteLayout>("attachmentMenu");
            stackLayoutAllegatiMenu = this.FindByName<StackLayout>("stackLayoutAllegatiMenu");
            listViewAllegatiMenu = this.FindByName<Syncfusion.ListView.XForms.SfListView>("listViewAllegatiMenu");
        }

        private DataTemplate CreateAttributoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindStaticResource("DarkTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.FontAttributesProperty,
                    new Binding("IsPlaceholder", converter: (IValueConverter)FindStaticResource("BoolToItalic")));
                label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

                var layout = new StackLayout
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal
                };
                layout.Children.Add(label);
                return layout;
            });
        }

        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
