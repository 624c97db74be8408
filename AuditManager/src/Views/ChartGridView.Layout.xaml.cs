/*
 * Builds ChartGridView's visual tree in code. A busy indicator and the chart grid take turns on
 * IsViewModelLoaded. The top row holds a question progress bar, a first chart and a doughnut
 * chart. The bottom row holds two column charts, and that row and each of its stacks collapse when
 * their visibility flags are false. Every shown value comes from bindings on the inherited
 * BindingContext, while captions are translated once at build time. Helper methods build the
 * repeated labels, legends, stacks, series and charts, and FindResource supplies their styles and
 * colours.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.Converters;
using AuditManager.Extensions;
using Syncfusion.XForms.ProgressBar;

namespace AuditManager.Views
{
    public partial class ChartGridView : ContentView
    {
        /// <summary>
        /// Busy and visible while IsViewModelLoaded is false, through InvertBool; gridContainer
        /// binds the same flag directly, so the two are shown in turn.
        /// </summary>
        private SfBusyIndicator busyindicator;
        private AbsoluteLayout gridContainer;
        /// <summary>
        /// Top half of gridContainer, or all of it while SecondLineCharts is hidden.
        /// </summary>
        private AbsoluteLayout FirstLineCharts;
        private StackLayout FirstStackChart;
        /// <summary>
        /// Progress is bound to ProgressoDomande; a label with the same full bounds draws
        /// ProgressoDomandeString over the bar.
        /// </summary>
        private SfLinearProgressBar BarraProgressoDomande;
        /// <summary>
        /// Styled and given a legend but, unlike the other charts, created with no series.
        /// </summary>
        private SfChart FirstChart;
        private StackLayout SecondStackChart;
        private SfChart SecondChart;
        /// <summary>
        /// Stacked doughnut swept from -90 to 270 degrees, a full 360, labelling each segment with
        /// its Y value.
        /// </summary>
        private DoughnutSeries SecondChartSeries;
        /// <summary>
        /// Bottom half; while IsSecondLineChartVisible is false it shrinks to zero size and bounds.
        /// </summary>
        private AbsoluteLayout SecondLineCharts;
        private StackLayout ThirdStackChart;
        private SfChart ThirdChart;
        private ColumnSeries ThirdChartSeries;
        private StackLayout FourthStackChart;
        private SfChart FourthChart;
        private ColumnSeries FourthChartSeries;

        /// <summary>
        /// Resources are registered first so later FindResource calls find the chart and label
        /// styles. SecondLineCharts is created before the first row because the first row's trigger
        /// binds to its IsVisible and stretches the first row to full height when the second row is
        /// hidden.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("ImageSize", new ImageSizeConverter());
            Resources.Add("ChartStyle", new Xamarin.Forms.Style(typeof(SfChart))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 300d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10, 10, 10, 40) }
                }
            });
            Resources.Add("ChartTitleLabelStyle", new Xamarin.Forms.Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = Label.TextColorProperty, Value = FindResource("DarkTextColor") },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            var root = new AbsoluteLayout();

            busyindicator = new SfBusyIndicator();
            AbsoluteLayout.SetLayoutBounds(busyindicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyindicator, AbsoluteLayoutFlags.All);
            busyindicator.SetBinding(SfBusyIndicator.IsBusyProperty, new Binding("IsViewModelLoaded", converter: (IValueConverter)FindResource("InvertBool")));
            busyindicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewModelLoaded", converter: (IValueConverter)FindResource("InvertBool")));
            root.Children.Add(busyindicator);

            gridContainer = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(gridContainer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(gridContainer, AbsoluteLayoutFlags.All);
            gridContainer.SetBinding(VisualElement.IsVisibleProperty, "IsViewModelLoaded");

            SecondLineCharts = new AbsoluteLayout();

            // First row: questions progress and details doughnut
            FirstLineCharts = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(FirstLineCharts, new Rectangle(0, 0, 1, 0.5));
            AbsoluteLayout.SetLayoutFlags(FirstLineCharts, AbsoluteLayoutFlags.All);
            FirstLineCharts.Triggers.Add(new DataTrigger(typeof(AbsoluteLayout))
            {
                Binding = new Binding("IsVisible", source: SecondLineCharts),
                Value = "False",
                Setters =
                {
                    new Setter { Property = AbsoluteLayout.LayoutBoundsProperty, Value = new Rectangle(0, 0, 1, 1) },
                    new Setter { Property = AbsoluteLayout.LayoutFlagsProperty, Value = AbsoluteLayoutFlags.All }
                }
            });

            FirstStackChart = new StackLayout { Orientation = StackOrientation.Vertical };

            var progressHeader = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Orientation = StackOrientation.Horizontal
            };
            progressHeader.Children.Add(CreateTitleLabel("StringChartQuestions"));

            var progressContainer = new AbsoluteLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            BarraProgressoDomande = new SfLinearProgressBar
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            BarraProgressoDomande.SetValue(SfLinearProgressBar.PaddingProperty, new Thickness(0));
            AbsoluteLayout.SetLayoutBounds(BarraProgressoDomande, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BarraProgressoDomande, AbsoluteLayoutFlags.All);
            BarraProgressoDomande.SetValue(SfLinearProgressBar.CornerRadiusProperty, 10d);
            BarraProgressoDomande.SetBinding(ProgressBarBase.ProgressProperty, "ProgressoDomande");
            BarraProgressoDomande.ProgressColor = (Color)FindResource("FirstMainColor");
            BarraProgressoDomande.TrackColor = (Color)FindResource("ProgressBarTrackColor");
            BarraProgressoDomande.SetValue(SfLinearProgressBar.TrackHeightProperty, 14d);
            progressContainer.Children.Add(BarraProgressoDomande);

            var progressText = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 10d,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalOptions = LayoutOptions.Center
            };
            AbsoluteLayout.SetLayoutBounds(progressText, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(progressText, AbsoluteLayoutFlags.All);
            progressText.SetBinding(Label.TextProperty, "ProgressoDomandeString");
            progressContainer.Children.Add(progressText);

            progressHeader.Children.Add(progressContainer);
            FirstStackChart.Children.Add(progressHeader);

            FirstChart = new SfChart
            {
                Style = (Xamarin.Forms.Style)FindResource("ChartStyle"),
                Legend = CreateLegend()
            };
            FirstStackChart.Children.Add(FirstChart);
            AbsoluteLayout.SetLayoutBounds(FirstStackChart, new Rectangle(0, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(FirstStackChart, AbsoluteLayoutFlags.All);
            FirstLineCharts.Children.Add(FirstStackChart);

            SecondStackChart = new StackLayout { Orientation = StackOrientation.Vertical };

            var detailsHeader = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Orientation = StackOrientation.Horizontal
            };
            detailsHeader.Children.Add(CreateTitleLabel("StringChartDetails"));
            detailsHeader.Children.Add(CreateTotalLabel("TotaleSecondoGrafico", null));
            SecondStackChart.Children.Add(detailsHeader);

            SecondChart = new SfChart
            {
                Style = (Xamarin.Forms.Style)FindResource("ChartStyle"),
                Legend = CreateLegend()
            };
            SecondChartSeries = new DoughnutSeries
            {
                CapStyle = DoughnutCapStyle.BothCurve,
                CircularCoefficient = 0.9,
                DoughnutCoefficient = 0.4,
                EnableAnimation = true,
                EndAngle = 270d,
                IsStackedDoughnut = true,
                LegendIcon = ChartLegendIcon.Circle,
                ListenPropertyChange = true,
                ShowMarkerAtLineEnd = true,
                Spacing = 0.4,
                StartAngle = -90d,
                DataMarker = new ChartDataMarker { LabelContent = LabelContent.YValue }
            };
            SecondChart.Series.Add(SecondChartSeries);
            SecondStackChart.Children.Add(SecondChart);
            AbsoluteLayout.SetLayoutBounds(SecondStackChart, new Rectangle(1, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(SecondStackChart, AbsoluteLayoutFlags.All);
            FirstLineCharts.Children.Add(SecondStackChart);

            gridContainer.Children.Add(FirstLineCharts);

            // Second row: optional column charts
            AbsoluteLayout.SetLayoutBounds(SecondLineCharts, new Rectangle(0, 1, 1, 0.5));
            AbsoluteLayout.SetLayoutFlags(SecondLineCharts, AbsoluteLayoutFlags.All);
            SecondLineCharts.SetBinding(VisualElement.IsVisibleProperty, "IsSecondLineChartVisible");
            SecondLineCharts.Triggers.Add(new Trigger(typeof(AbsoluteLayout))
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false,
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 0d },
                    new Setter { Property = AbsoluteLayout.LayoutBoundsProperty, Value = new Rectangle(0, 0, 0, 0) }
                }
            });

            ThirdStackChart = CreateHiddenStack("IsThirdChartVisible");
            var thirdHeader = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Orientation = StackOrientation.Horizontal
            };
            thirdHeader.Children.Add(CreateTitleLabel("StringThirdChart"));
            thirdHeader.Children.Add(CreateTotalLabel("TotaleTerzoGrafico", "TotaleTerzoGraficoNoIQ"));
            ThirdStackChart.Children.Add(thirdHeader);
            ThirdChartSeries = CreateColumnSeries();
            ThirdChart = CreateColumnChart(ThirdChartSeries);
            ThirdStackChart.Children.Add(ThirdChart);
            AbsoluteLayout.SetLayoutBounds(ThirdStackChart, new Rectangle(0, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(ThirdStackChart, AbsoluteLayoutFlags.All);
            SecondLineCharts.Children.Add(ThirdStackChart);

            FourthStackChart = CreateHiddenStack("IsFourthChartVisible");
            var fourthHeader = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Orientation = StackOrientation.Horizontal
            };
            fourthHeader.Children.Add(CreateTitleLabel("StringFourthChart"));
            fourthHeader.Children.Add(CreateTotalLabel("TotaleQuartoGrafico", "TotaleQuartoGraficoNoIQ"));
            FourthStackChart.Children.Add(fourthHeader);
            FourthChartSeries = CreateColumnSeries();
            FourthChart = CreateColumnChart(FourthChartSeries);
            FourthStackChart.Children.Add(FourthChart);
            AbsoluteLayout.SetLayoutBounds(FourthStackChart, new Rectangle(1, 0, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(FourthStackChart, AbsoluteLayoutFlags.All);
            SecondLineCharts.Children.Add(FourthStackChart);

            gridContainer.Children.Add(SecondLineCharts);
            root.Children.Add(gridContainer);

            // ChartGridViewBehavior finds the charts by name, as a XAML name scope would offer them.
            INameScope names = new NameScope();
            NameScope.SetNameScope(this, names);
            names.RegisterName(nameof(FirstChart), FirstChart);
            names.RegisterName(nameof(SecondChart), SecondChart);
            names.RegisterName(nameof(SecondChartSeries), SecondChartSeries);
            names.RegisterName(nameof(ThirdChart), ThirdChart);
            names.RegisterName(nameof(ThirdChartSeries), ThirdChartSeries);
            names.RegisterName(nameof(FourthChart), FourthChart);
            names.RegisterName(nameof(FourthChartSeries), FourthChartSeries);

            Content = root;
        }

        /// <summary>
        /// Looks in this view's resources first, then the application's. Returns null when the key
        /// is missing, so the (Color) casts used by callers throw and the (Style) casts leave the
        /// default style.
        /// </summary>
        private object FindResource(string key)
        {
            // Local resources are checked first, so ChartStyle and ChartTitleLabelStyle come from
            // this view.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Keys such as DarkTextColor, InvertBool and FirstMainColor are not defined locally
            // and come from here.
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with no service provider, so the translation cannot depend on
            // the target element.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// The title text is translated once, not bound, so it does not follow later language
        /// changes.
        /// </summary>
        private Label CreateTitleLabel(string textKey)
        {
            return new Label
            {
                Style = (Xamarin.Forms.Style)FindResource("ChartTitleLabelStyle"),
                Text = Translate(textKey)
            };
        }

        /// <summary>
        /// totalPath is a binding path on the current BindingContext. A null totalNoIqPath gives a
        /// single-line label; otherwise a second line is added with its own translated caption and
        /// bound value.
        /// </summary>
        private Label CreateTotalLabel(string totalPath, string totalNoIqPath)
        {
            // With both paths there are seven spans (caption, space, total, newline, caption,
            // space, total); with a null second path only the first three.
            var formatted = new FormattedString();
            formatted.Spans.Add(new Span { Text = Translate("StringTotale") });
            // This separator keeps the caption and the bound number apart, for example "Total 12".
            formatted.Spans.Add(new Span { Text = " " });
            var total = new Span();
            // Bound with the default mode, so the number follows later changes on the
            // BindingContext.
            total.SetBinding(Span.TextProperty, totalPath);
            formatted.Spans.Add(total);

            if (totalNoIqPath != null)
            {
                // Environment.NewLine puts the second total below the first one within the same
                // label.
                formatted.Spans.Add(new Span { Text = Environment.NewLine });
                formatted.Spans.Add(new Span { Text = Translate("StringTotaleNoIQ") });
                formatted.Spans.Add(new Span { Text = " " });
                var totalNoIq = new Span();
                totalNoIq.SetBinding(Span.TextProperty, totalNoIqPath);
                formatted.Spans.Add(totalNoIq);
            }

            // The explicit HorizontalOptions overrides the style's StartAndExpand, pushing the
            // totals to the header's right end.
            return new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Style = (Xamarin.Forms.Style)FindResource("ChartTitleLabelStyle"),
                FormattedText = formatted
            };
        }

        /// <summary>
        /// Each call returns a new legend, so charts never share one instance; entries scroll when
        /// they overflow.
        /// </summary>
        private static ChartLegend CreateLegend()
        {
            return new ChartLegend
            {
                DockPosition = LegendPlacement.Bottom,
                IconHeight = 10d,
                IconWidth = 10d,
                IsIconVisible = true,
                IsVisible = true,
                OverflowMode = ChartLegendOverflowMode.Scroll
            };
        }

        /// <summary>
        /// Collapses the stack to zero height and empty bounds while it is hidden, so a hidden
        /// chart leaves no gap beside the visible one.
        /// </summary>
        private static StackLayout CreateHiddenStack(string visibilityPath)
        {
            var stack = new StackLayout { Orientation = StackOrientation.Vertical };
            // The path is resolved against the inherited BindingContext, for example
            // IsThirdChartVisible.
            stack.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            // While the bound value is false the setters apply; they are undone when it turns true
            // again.
            stack.Triggers.Add(new Trigger(typeof(StackLayout))
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false,
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d },
                    new Setter { Property = AbsoluteLayout.LayoutBoundsProperty, Value = new Rectangle(0, 0, 0, 0) }
                }
            });
            return stack;
        }

        /// <summary>
        /// The data marker shows each column's Y value centred in the column with no marker shape.
        /// ListenPropertyChange lets the chart redraw when item properties change.
        /// </summary>
        private static ColumnSeries CreateColumnSeries()
        {
            return new ColumnSeries
            {
                DataMarkerPosition = DataMarkerPosition.Center,
                EnableAnimation = true,
                IsVisibleOnLegend = true,
                LegendIcon = ChartLegendIcon.Circle,
                ListenPropertyChange = true,
                DataMarker = new ChartDataMarker
                {
                    LabelContent = LabelContent.YValue,
                    MarkerType = DataMarkerType.None
                }
            };
        }

        /// <summary>
        /// Category labels sit between ticks and edge labels are shifted inward, not clipped.
        /// </summary>
        private SfChart CreateColumnChart(ColumnSeries series)
        {
            // The numeric axis is hidden, so values appear only through the data labels.
            // Overlapping category labels are hidden, not wrapped.
            var chart = new SfChart
            {
                Style = (Xamarin.Forms.Style)FindResource("ChartStyle"),
                PrimaryAxis = new CategoryAxis
                {
                    EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift,
                    LabelPlacement = LabelPlacement.BetweenTicks,
                    LabelsIntersectAction = AxisLabelsIntersectAction.Hide,
                    ShowMajorGridLines = false,
                    LabelStyle = new ChartAxisLabelStyle()
                },
                SecondaryAxis = new NumericalAxis
                {
                    IsVisible = false,
                    ShowMajorGridLines = false,
                    ShowMinorGridLines = false
                }
            };
            // The series passed in is the instance kept in ThirdChartSeries or FourthChartSeries
            // and registered by name, so changes through those fields reach this chart.
            chart.Series.Add(series);
            return chart;
        }
    }
}
