using AuditManager.Models;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Models;
using AuditManager.Shared.Resources;
using AuditManager.ViewModels;
using Plugin.Settings;
using Syncfusion.ListView.XForms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    /// <summary>
    /// The listing page that contains a list view where lists the works
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaLavoriPage : BasePage
    {
        #region i18n LABELS
        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_MSG_CONGRATULATION"
        /// </summary>
        public string MSG_CONGRATULATION { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO INCORSO MSG_CONTENT_WORK_IN_PROGRESS"
        /// </summary>
        public string MSG_CONTENT_WORK_IN_PROGRESS { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_MSG_CONTENT_NETWORK_EMPTY"
        /// </summary>
        public string MSG_CONTENT_NETWORK_EMPTY { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_MSG_CONTENT_LOGOUT"
        /// </summary>
        public string MSG_CONTENT_LOGOUT { get; set; }

        /// <summary>
        /// Gets or sets value for "MSG_CONTENT_CONN_LAVORI"
        /// </summary>
        public string MSG_CONTENT_CONN_LAVORI { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_NO"
        /// </summary>
        public string NO { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_NO_ANSWER"
        /// </summary>
        public string NO_ANSWER { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_OK"
        /// </summary>
        public string OK { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO INCORSO AZIONE_DETAIL"
        /// </summary>
        public string ACTION_DETAIL { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_SYNC"
        /// </summary>
        public string SYNC { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_TITLE_LOGOUT_CLOSE"
        /// </summary>
        public string TITLE_LOGOUT_CLOSE { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_TEXT_YES"
        /// </summary>
        public string YES { get; set; }

        /// <summary>
        /// Gets or sets value for "MSG_CONTENT_ERROR_CONN_LAVORI"
        /// </summary>
        public string MSG_CONTENT_ERROR_CONN_LAVORI { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO ELENCO TITLE_PRELIEVO"
        /// </summary>
        public string TITLE_WITHDRAWAL { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO ELENCO SUBTITLE_PRELIEVO"
        /// </summary>
        public string SUBTITLE_WITHDRAWAL { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO BOLLETTINO TEXT_EXPORT"
        /// </summary>
        public string TEXT_EXPORT { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO BOLLETTINO TEXT_SENT_TO_OPERATOR"
        /// </summary>
        public string TEXT_SENT_TO_OPERATOR { get; set; }

        /// <summary>
        /// Gets or sets value for "EFFICIENTAMENTO NETWORK_MSG_ERROR_INVALID_CODE"
        /// </summary>
        public string MSG_ERROR_INVALID_CODE { get; set; }
        #endregion

        #region PROP
        ///<summary>
        /// Gets a value indicating if the user is authenticated
        ///</summary>
        private bool IsAuthenticated => CrossSettings.Current.GetValueOrDefault(SettingsKey.IsAuthenticated.ToString(), false);

        ///<summary>
        ///Gets or sets la Dal con cui comunicare
        ///</summary>
        public DalZalnefen DalService { get; set; } = ((App)Xamarin.Forms.Application.Current).GetService<DalZalnefen>();

        /// <summary>
        /// Gets o sets value for List of lavori
        /// </summary>
        public List<Lavori> ListaLavoriLista { get; set; }
        #endregion

        #region LIFE CYLCE
        /// <summary>
        /// Initializes a new instance of the <see cref="ListaLavoriPage"/> class.
        /// </summary>
        public ListaLavoriPage()
        {
            // The view model is created and set as binding context before InitializeComponent, so
            // bindings declared in XAML resolve against it as soon as the controls are built
            // instead of being re-evaluated after a later context change.
            ViewModel = new ListaLavoriPageViewModel();
            this.BindingContext = ViewModel;
            InitializeComponent();
        }
        #endregion

        #region TEMPLATES
        /// <summary>
        /// Creates the template of a button made of an image and a caption
        /// </summary>
        private DataTemplate CreateAttachButtonTemplate()
        {
            // The factory runs once per realized row, so every row gets its own layout, button and
            // label. Bindings are set by path and resolve against the row's item, not the page
            // view model.
            return new DataTemplate(() =>
            {
                // Styles are looked up at template creation time, each time a row is built, so a
                // missing key only surfaces when the list first renders a row.
                var layout = new StackLayout
                {
                    Style = GetStyle("StackLayoutTemplateAttachStyle")
                };

                var button = new ImageButton();
                // The item bound to the row is expected to expose ButtonCommand, ButtonImage and
                // TestoBottone. A missing property leaves that part of the row empty or inert
                // rather than failing.
                button.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
                button.SetBinding(ImageButton.SourceProperty, "ButtonImage");
                // The style is assigned after the bindings. Explicit bindings on Command and
                // Source take precedence over setters for the same properties in
                // AttachButtonStyle.
                button.Style = GetStyle("AttachButtonStyle");
                layout.Children.Add(button);

                // The caption label is added after the button, so it appears below it in the
                // stack's default vertical orientation unless the layout style changes it.
                var label = new Label
                {
                    Style = GetStyle("LabelButtonStyle")
                };
                label.SetBinding(Label.TextProperty, "TestoBottone");
                layout.Children.Add(label);

                return layout;
            });
        }

        /// <summary>
        /// Looks up a style among the page resources, then among the application resources
        /// </summary>
        private Style GetStyle(string key)
        {
            // Resources can be null when the page XAML declares no resource dictionary, so the
            // null check comes before TryGetValue. A page entry with the same key overrides the
            // application one.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (Style)value;

            // Falls back to the application dictionary only when the page has no entry for the
            // key. The indexer throws KeyNotFoundException if neither level defines it, so every
            // style name used in the templates must exist in one of the two dictionaries.
            return (Style)Xamarin.Forms.Application.Current.Resources[key];
        }
        #endregion
    }
}
