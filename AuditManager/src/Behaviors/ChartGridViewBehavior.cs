/*
 * Fills the four charts of a ChartGridView from the ChartViewModel of a categories or audit detail
 * view model given to the constructor. On attach it sets that view model as the view's binding
 * context, looks up charts and series by name and subscribes to the OperationFinished message;
 * each message then runs PopolaGrafici when a chart view model is set. Detaching clears the references and removes the
 * subscription, so attaching must come before any message the charts should react to.
 */
using System;
using AuditManager.Models;
using AuditManager.ViewModels;
using AuditManager.Views;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace AuditManager.Behaviors
{
    /// <summary>
    /// Behavior della griglia dei grafci
    /// </summary>
    public class ChartGridViewBehavior : Behavior<ChartGridView>
    {
        #region --- Variabili di istanza ---
        /// <summary>
        /// At most one of the two source view models is set, depending on the constructor used; the
        /// parameterless one leaves both null.
        /// </summary>
        readonly CategorieViewModel Modello;
        readonly AuditDetailViewModel ModelloAudit;
        ChartGridView chartGridView;
        ChartViewModel chartViewModel;
        SfChart FirstChart;
        /// <summary>
        /// The pie series is not looked up by name; PopolaGrafici creates a new one on each run.
        /// </summary>
        PieSeries FirstChartSeries;
        SfChart SecondChart;
        DoughnutSeries SecondChartSeries;
        SfChart ThirdChart;
        ColumnSeries ThirdChartSeries;
        SfChart FourthChart;
        ColumnSeries FourthChartSeries;
        #endregion

        #region --- Costruttori ---
        public ChartGridViewBehavior() {}

        public ChartGridViewBehavior(CategorieViewModel item)
        {
            this.Modello = item;
        }

        public ChartGridViewBehavior(AuditDetailViewModel item)
        {
            this.ModelloAudit = item;
        }
        #endregion

        #region --- Override ---
        protected override void OnAttachedTo(ChartGridView bindable)
        {
            base.OnAttachedTo(bindable);
            chartGridView = bindable;

            if (Modello != null)
            {
                this.chartViewModel = Modello.ModelloGrafico;
            }

            if (ModelloAudit != null)
            {
                this.chartViewModel = ModelloAudit.ModelloGrafico;
            }

            // With the parameterless constructor the binding context set here is null.
            chartGridView.BindingContext = chartViewModel;
            // Names must match x:Name values declared in the ChartGridView markup.
            FirstChart = chartGridView.FindByName<SfChart>("FirstChart");
            SecondChart = chartGridView.FindByName<SfChart>("SecondChart");
            SecondChartSeries = chartGridView.FindByName<DoughnutSeries>("SecondChartSeries");
            ThirdChart = chartGridView.FindByName<SfChart>("ThirdChart");
            ThirdChartSeries = chartGridView.FindByName<ColumnSeries>("ThirdChartSeries");
            FourthChart = chartGridView.FindByName<SfChart>("FourthChart");
            FourthChartSeries = chartGridView.FindByName<ColumnSeries>("FourthChartSeries");
            
            // The sender is ignored, so any ChartViewModel sending OperationFinished refreshes
            // these charts, not only the one bound here.
            MessagingCenter.Subscribe<ChartViewModel>(this, Messages.OperationFinished.ToString(), delegate (ChartViewModel sender) {
                if (this.chartViewModel != null)
                {
                    this.PopolaGrafici();
                }
            });
        }

        /// <summary>
        /// Popola i grafici con i dati della serie
        /// </summary>
        private void PopolaGrafici()
        {
            // Notifications stay suspended on all four charts so the series changes below are
            // applied together at the resume calls at the end.
            FirstChart.SuspendSeriesNotification();
            SecondChart.SuspendSeriesNotification();
            ThirdChart.SuspendSeriesNotification();
            FourthChart.SuspendSeriesNotification();
            // Clearing before adding keeps the first chart at one pie series however many times
            // the message arrives.
            FirstChart.Series.Clear();

            // Items are read through their XValue and YValue properties, labels show the Y value,
            // and colors come from the view model's first color collection.
            this.FirstChartSeries = new PieSeries()
            {
                ItemsSource = chartViewModel.FirstSeriesData,
                XBindingPath = "XValue",
                YBindingPath = "YValue",
                CircularCoefficient = 0.7,
                ConnectorLineType = ConnectorLineType.Bezier,
                DataMarkerPosition = CircularSeriesDataMarkerPosition.OutsideExtended,
                EnableAnimation = true,
                EnableSmartLabels = true,
                ExplodeAll = true,
                ListenPropertyChange = true,
                DataMarker = new ChartDataMarker()
                {
                    LabelContent = LabelContent.YValue,
                    MarkerType = DataMarkerType.Ellipse
                },
                ColorModel = new ChartColorModel()
                {
                    CustomBrushes = chartViewModel.FirstColorCollection,
                    Palette = ChartColorPalette.Custom
                }
            };

            this.FirstChart.Series.Add(FirstChartSeries);

            #region --- SECONDO GRAFICO ---
            // The doughnut series from the markup is reused; only its data, colors and maximum
            // change.
            this.SecondChartSeries.ItemsSource = this.chartViewModel.SecondSeriesData;
            this.SecondChartSeries.ColorModel = new ChartColorModel()
            {
                CustomBrushes = chartViewModel.SecondColorCollection,
                Palette = ChartColorPalette.Custom
            };

            // A zero total is replaced by 10 and written back to the view model, so the maximum is
            // never zero: a total of 0 gives 10, a total of 7 stays 7.
            if (chartViewModel.TotaleNcSecondoGrafico == 0)
            {
                chartViewModel.TotaleNcSecondoGrafico = 10;
            }

            SecondChartSeries.MaximumValue = chartViewModel.TotaleNcSecondoGrafico;
            #endregion

            #region --- TERZO GRAFICO ---
            // Null or empty data leaves the third series with its previous items, colors and
            // paths.
            if (chartViewModel.ThirdSeriesData?.Count > 0)
            {
                this.ThirdChartSeries.ItemsSource = chartViewModel.ThirdSeriesData;
                this.ThirdChartSeries.ColorModel = new ChartColorModel()
                {
                    CustomBrushes = chartViewModel.ThirdColorCollection,
                    Palette = ChartColorPalette.Custom
                };
                this.ThirdChartSeries.XBindingPath = "XValue";
                this.ThirdChartSeries.YBindingPath = "YValue";
            }
            #endregion

            #region --- QUARTO GRAFICO ---
            // Same rule for the fourth chart: it updates only with at least one data item.
            if (chartViewModel.FourthSeriesData?.Count > 0)
            {
                this.FourthChartSeries.ItemsSource = chartViewModel.FourthSeriesData;
                this.FourthChartSeries.ColorModel = new ChartColorModel()
                {
                    CustomBrushes = chartViewModel.FourthColorCollection,
                    Palette = ChartColorPalette.Custom
                };
                this.FourthChartSeries.XBindingPath = "XValue";
                this.FourthChartSeries.YBindingPath = "YValue";
            }
            #endregion

            FirstChart.ResumeSeriesNotification();
            SecondChart.ResumeSeriesNotification();
            ThirdChart.ResumeSeriesNotification();
            FourthChart.ResumeSeriesNotification();
        }

        protected override void OnDetachingFrom(ChartGridView bindable)
        {
            chartGridView = null;
            chartViewModel = null;
            base.OnDetachingFrom(bindable);

            // Unsubscribing this instance stops later messages from reaching a detached behavior.
            MessagingCenter.Unsubscribe<ChartViewModel>(this, Messages.OperationFinished.ToString());
        }
        #endregion

    }
}
