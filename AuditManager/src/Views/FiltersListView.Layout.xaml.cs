/*
 * Builds the filter panel in code and keeps its binding context on one view model.
 * InitializeComponent registers the local styles, lays out a three-column grid with a header
 * label, ten filter lists stacked in the centre cell and a reset/apply bar, and fills each list's
 * item template from the template builders, which look their styles up in the Resources set here.
 * When a FilterListViewModel arrives as context, its state is copied into the view's own model,
 * which then becomes the context, and each list gets a gesture zoom behavior.
 */
using System;
using System.Collections.Generic;
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.Resx;
using AuditManager.Services;
using AuditManager.ViewModels;
using AuditManager.Behaviors;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class FiltersListView : Grid
    {
        /// <summary>
        /// Created in the constructor; after the context handler runs, this is the object every
        /// binding in the panel reads.
        /// </summary>
        private FilterListViewModel _viewModel;

        /// <summary>
        /// Assigned only in InitializeComponent, which runs before the context handler reads them.
        /// </summary>
        private SfListView SfListViewFilterSoggetto;
        private SfListView SfListViewFilterMotivazione;
        private SfListView SfListViewFilterTipoAudit;
        private SfListView SfListViewFilterValoriRisposte;
        private SfListView SfListViewFilterStatiNC;
        private SfListView SfListViewFilterRisposteDettaglioAttributo1;
        private SfListView SfListViewFilterRisposteDettaglioAttributo2;
        private SfListView SfListViewFilterRisposteDettaglioAttributo3;
        private SfListView SfListViewFilterRisposteDettaglioAttributo4;
        private SfListView SfListViewFilterRisposteDettaglioAttributo5;

        #region Life Cycle

        public FiltersListView()
        {
            InitializeComponent();

            // The handler dereferences _viewModel, which is assigned on the next line. No context
            // change can happen between the two, because nothing in the constructor sets one.
            BindingContextChanged += View_BindingContextChanged;

            _viewModel = new FilterListViewModel();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the incoming view model's state into the view's own _viewModel, so the view always
        /// binds to one instance whatever the parent hands in. Contexts of any other type are
        /// ignored.
        /// </summary>
        private void View_BindingContextChanged(object sender, System.EventArgs e)
        {
            if (!(BindingContext is FilterListViewModel filterListViewModel))
                return;

            // Only the properties listed here are copied. Anything else on the incoming model is
            // not seen by the bindings.
            _viewModel.IsVisible = filterListViewModel.IsVisible;
            _viewModel.Filters = filterListViewModel.Filters;
            _viewModel.Search = filterListViewModel.Search;
            _viewModel.Tags = filterListViewModel.Tags;
            _viewModel.ToggleFilterListCommand = filterListViewModel.ToggleFilterListCommand;
            _viewModel.CheckedChangedCommand = filterListViewModel.CheckedChangedCommand;
            _viewModel.ResetCommand = filterListViewModel.ResetCommand;
            _viewModel.ApplyFiltersCommand = filterListViewModel.ApplyFiltersCommand;

            // Assigning a different object raises BindingContextChanged again and re-enters this
            // handler with _viewModel. That pass copies _viewModel onto itself and sets the same
            // context, which raises no further event.
            BindingContext = _viewModel;

            // Because of the re-entry described above, this list and loop run twice per incoming
            // model. The outer pass assigns a second GestureZoomBehavior to each list, replacing
            // the one set in the inner pass.
            List<SfListView> sfListViews = new List<SfListView>()
            {
                SfListViewFilterSoggetto,
                SfListViewFilterMotivazione,
                SfListViewFilterTipoAudit,
                SfListViewFilterValoriRisposte,
                SfListViewFilterStatiNC,
                SfListViewFilterRisposteDettaglioAttributo1,
                SfListViewFilterRisposteDettaglioAttributo2,
                SfListViewFilterRisposteDettaglioAttributo3,
                SfListViewFilterRisposteDettaglioAttributo4,
                SfListViewFilterRisposteDettaglioAttributo5
            };

            // The list views exist at this point because InitializeComponent runs in the
            // constructor, before any context can be set.
            foreach (var sfListView in sfListViews)
                sfListView.ZoomBehavior.Behavior = new GestureZoomBehavior();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Resources are assigned before any list is built. Every AppResource call here needs
        /// Application.Current, so the view can only be constructed inside a running app.
        /// </summary>
        private void InitializeComponent()
        {
            var listViewFilterStyle = new Xamarin.Forms.Style(typeof(SfListView));
            listViewFilterStyle.Setters.Add(new Setter { Property = MarginProperty, Value = new Thickness(0) });
            listViewFilterStyle.Setters.Add(new Setter { Property = SfListView.ItemSizeProperty, Value = 35d });
            listViewFilterStyle.Setters.Add(new Setter { Property = SfListView.SelectionModeProperty, Value = Syncfusion.ListView.XForms.SelectionMode.None });
            listViewFilterStyle.Setters.Add(new Setter { Property = SfListView.SelectionBackgroundColorProperty, Value = Color.Transparent });

            var checkBoxStyle = new Xamarin.Forms.Style(typeof(Syncfusion.XForms.Buttons.SfCheckBox));
            checkBoxStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.CheckedColorProperty, Value = AppResource<object>("SecondMainColor") });
            checkBoxStyle.Setters.Add(new Setter { Property = HorizontalOptionsProperty, Value = LayoutOptions.End });
            checkBoxStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            checkBoxStyle.Setters.Add(new Setter { Property = MinimumWidthRequestProperty, Value = 25d });
            checkBoxStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 25d });
            checkBoxStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.ToggleButton.UncheckedColorProperty, Value = AppResource<object>("SecondMainColor") });

            var checkBoxLabelStyle = new Xamarin.Forms.Style(typeof(Label));
            checkBoxLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            checkBoxLabelStyle.Setters.Add(new Setter { Property = HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            checkBoxLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = AppResource<object>("DarkTextColor") });
            checkBoxLabelStyle.Setters.Add(new Setter { Property = VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });

            var filterActionButtonStyle = new Xamarin.Forms.Style(typeof(Button));
            filterActionButtonStyle.Setters.Add(new Setter { Property = MarginProperty, Value = new Thickness(0, 20) });
            filterActionButtonStyle.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            filterActionButtonStyle.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.Transparent });
            filterActionButtonStyle.Setters.Add(new Setter { Property = VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });

            var boxViewFilterStyle = new Xamarin.Forms.Style(typeof(BoxView));
            boxViewFilterStyle.Setters.Add(new Setter { Property = MarginProperty, Value = new Thickness(0, 0, 10, 0) });
            boxViewFilterStyle.Setters.Add(new Setter { Property = BoxView.CornerRadiusProperty, Value = new CornerRadius(5) });
            boxViewFilterStyle.Setters.Add(new Setter { Property = VerticalOptionsProperty, Value = LayoutOptions.Center });
            boxViewFilterStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 10d });
            boxViewFilterStyle.Setters.Add(new Setter { Property = HorizontalOptionsProperty, Value = LayoutOptions.Start });
            boxViewFilterStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 10d });

            Resources = new ResourceDictionary
            {
                { "ListViewFilter", listViewFilterStyle },
                { "CheckBoxStyle", checkBoxStyle },
                { "CheckBoxLabelStyle", checkBoxLabelStyle },
                { "FilterActionButton", filterActionButtonStyle },
                { "BoxViewFilterStyle", boxViewFilterStyle }
            };

            BackgroundColor = AppResource<Color>("AppBackgroundColor");

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var filterLabel = new Label
            {
                Margin = new Thickness(0, 20),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = AppResource<Color>("BlackColor"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            filterLabel.SetBinding(Label.TextProperty, "LabelFilter");
            Grid.SetColumn(filterLabel, 1);
            Children.Add(filterLabel);

            SfListViewFilterSoggetto = CreateFilterListView(listViewFilterStyle, "IsVisibleListSoggetti", "ListaSoggetti", CreateFilterItemTemplate().CreateContent);
            SfListViewFilterMotivazione = CreateFilterListView(listViewFilterStyle, "IsVisibleListMotivazioni", "ListaMotivazioni", CreateReasonItemTemplate().CreateContent);
            SfListViewFilterTipoAudit = CreateFilterListView(listViewFilterStyle, "IsVisibleListTipiAudit", "ListaTipiAudit", CreateAuditTypeItemTemplate().CreateContent);
            SfListViewFilterValoriRisposte = CreateFilterListView(listViewFilterStyle, "IsVisibleListaValoriRisposte", "ListaValoriRisposte", CreateAnswerValueItemTemplate().CreateContent);
            SfListViewFilterStatiNC = CreateFilterListView(listViewFilterStyle, "IsVisibleListaStatiNC", "ListaStatiNC", CreateStatoNCTemplate().CreateContent);
            SfListViewFilterRisposteDettaglioAttributo1 = CreateFilterListView(listViewFilterStyle, "IsVisibleRisposteDettaglioAttributo1", "ListaRisposteDettaglioAttributo1", CreateAnswerAttributeTemplate().CreateContent);
            SfListViewFilterRisposteDettaglioAttributo2 = CreateFilterListView(listViewFilterStyle, "IsVisibleRisposteDettaglioAttributo2", "ListaRisposteDettaglioAttributo2", CreateAnswerAttributeTemplate().CreateContent);
            SfListViewFilterRisposteDettaglioAttributo3 = CreateFilterListView(listViewFilterStyle, "IsVisibleRisposteDettaglioAttributo3", "ListaRisposteDettaglioAttributo3", CreateAnswerAttributeTemplate().CreateContent);
            SfListViewFilterRisposteDettaglioAttributo4 = CreateFilterListView(listViewFilterStyle, "IsVisibleRisposteDettaglioAttributo4", "ListaRisposteDettaglioAttributo4", CreateAnswerAttributeTemplate().CreateContent);
            SfListViewFilterRisposteDettaglioAttributo5 = CreateFilterListView(listViewFilterStyle, "IsVisibleRisposteDettaglioAttributo5", "ListaRisposteDettaglioAttributo5", CreateAnswerAttributeTemplate().CreateContent);

            var actionsGrid = new Grid
            {
                Margin = new Thickness(0),
                BackgroundColor = AppResource<Color>("FirstMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(actionsGrid, 2);
            Grid.SetColumnSpan(actionsGrid, 3);
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.Children.Add(CreateFilterAction(0, "R", "NewResetImageFilterStyle", "LabelResetButton"));
            actionsGrid.Children.Add(CreateFilterAction(1, "F", "NewApplyImageFilterStyle", "LabelFilterButton"));
            Children.Add(actionsGrid);
        }

        /// <summary>
        /// Every filter list sits in the same cell (row 1, column 1), so the IsVisible binding
        /// decides which list shows.
        /// </summary>
        private SfListView CreateFilterListView(Xamarin.Forms.Style style, string isVisiblePath, string itemsSourcePath, Func<object> loadItemTemplate)
        {
            // loadItemTemplate is another DataTemplate's CreateContent, so each realized cell runs
            // the builder's factory and gets a new ViewCell.
            var listView = new SfListView
            {
                BackgroundColor = AppResource<Color>("AppBackgroundColor"),
                Style = style,
                ItemTemplate = new DataTemplate(loadItemTemplate)
            };
            listView.SetBinding(IsVisibleProperty, isVisiblePath);
            listView.SetBinding(SfListView.ItemsSourceProperty, itemsSourcePath);
            // Row 1 is the star-height row, so a visible list takes the space left by the header
            // and action bar.
            Grid.SetRow(listView, 1);
            Grid.SetColumn(listView, 1);
            Children.Add(listView);
            return listView;
        }

        /// <summary>
        /// Both actions bind ToggleFilterListCommand. The parameter "R" or "F" is what tells reset
        /// from apply.
        /// </summary>
        private static StackLayout CreateFilterAction(int column, string commandParameter, string imageStyleKey, string textKey)
        {
            // This style comes from application resources, not from the panel's own dictionary.
            var action = new StackLayout { Style = AppResource<Xamarin.Forms.Style>("NewStackLayoutFilterStyle") };
            Grid.SetColumn(action, column);

            // The command is bound, not set, so it resolves against whichever context the panel
            // holds when the tap happens.
            var tapGesture = new TapGestureRecognizer { CommandParameter = commandParameter };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFilterListCommand");
            action.GestureRecognizers.Add(tapGesture);

            action.Children.Add(new Image { Style = AppResource<Xamarin.Forms.Style>(imageStyleKey) });
            // The translated text is resolved once while the panel is built; it is not bound.
            action.Children.Add(new Label
            {
                Style = AppResource<Xamarin.Forms.Style>("LabelButtonStyle"),
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = textKey }).ProvideValue(null)
            });

            return action;
        }

        /// <summary>
        /// A missing key throws from the dictionary indexer, and a value of another type throws on
        /// the cast.
        /// </summary>
        private static T AppResource<T>(string key)
        {
            // With no current Application this throws before the dictionary lookup.
            return (T)Application.Current.Resources[key];
        }

        #endregion
    }
}
