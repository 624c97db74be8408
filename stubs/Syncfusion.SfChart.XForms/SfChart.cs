// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): a chart view holding its series,
// legend and axes. Each series keeps its ItemsSource, XBindingPath and YBindingPath; colours,
// markers, legend and axes are plain settings. Nothing is drawn, so suspending and resuming series
// notifications has nothing to hold back.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartColorPalette { Metro, Custom }

    public enum ChartLegendIcon { SeriesType, Circle }

    public enum LabelContent { YValue }

    public enum DataMarkerType { None, Ellipse }

    public enum ConnectorLineType { Line, Bezier }

    public enum CircularSeriesDataMarkerPosition { Inside, OutsideExtended }

    public enum DataMarkerPosition { Inner, Center }

    public enum DoughnutCapStyle { BothFlat, BothCurve }

    public enum LegendPlacement { Top, Bottom }

    public enum ChartLegendOverflowMode { Wrap, Scroll }

    public enum EdgeLabelsDrawingMode { Center, Shift }

    public enum LabelPlacement { OnTicks, BetweenTicks }

    public enum AxisLabelsIntersectAction { None, Hide }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        public ObservableCollection<Color> CustomBrushes { get; set; }
    }

    public class ChartDataMarker
    {
        public LabelContent LabelContent { get; set; }
        public DataMarkerType MarkerType { get; set; }
    }

    public class ChartLegend
    {
        public LegendPlacement DockPosition { get; set; }
        public double IconHeight { get; set; }
        public double IconWidth { get; set; }
        public bool IsIconVisible { get; set; }
        public bool IsVisible { get; set; }
        public ChartLegendOverflowMode OverflowMode { get; set; }
    }

    public class ChartAxisLabelStyle
    {
    }

    public abstract class ChartAxis
    {
        public bool IsVisible { get; set; } = true;
        public bool ShowMajorGridLines { get; set; } = true;
        public ChartAxisLabelStyle LabelStyle { get; set; }
        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }
        public AxisLabelsIntersectAction LabelsIntersectAction { get; set; }
    }

    public class CategoryAxis : ChartAxis
    {
        public LabelPlacement LabelPlacement { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
        public bool ShowMinorGridLines { get; set; }
    }

    /// <summary>
    /// Plain properties with no BindableProperty behind them in this stub, unlike Syncfusion's
    /// series, whose ItemsSource, XBindingPath and YBindingPath are bindable, so a XAML binding
    /// cannot target them here.
    /// </summary>
    public abstract class ChartSeries
    {
        public object ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartColorModel ColorModel { get; set; }
        public ChartDataMarker DataMarker { get; set; }
        public bool EnableAnimation { get; set; }
        public bool ListenPropertyChange { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public bool IsVisibleOnLegend { get; set; }
    }

    public abstract class CircularSeries : ChartSeries
    {
        public double CircularCoefficient { get; set; } = 0.8;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 360d;
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public ConnectorLineType ConnectorLineType { get; set; }
        public bool EnableSmartLabels { get; set; }
        public bool ExplodeAll { get; set; }
    }

    public class PieSeries : CircularSeries
    {
    }

    public class DoughnutSeries : CircularSeries
    {
        public DoughnutCapStyle CapStyle { get; set; }
        public double DoughnutCoefficient { get; set; } = 0.5;
        public bool IsStackedDoughnut { get; set; }
        public bool ShowMarkerAtLineEnd { get; set; }
        public double Spacing { get; set; }
        public double MaximumValue { get; set; } = double.NaN;
    }

    public class ColumnSeries : ChartSeries
    {
        public DataMarkerPosition DataMarkerPosition { get; set; }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class SfChart : View
    {
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();
        public ChartLegend Legend { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }

        /// <summary>
        /// Empty in this stub: Syncfusion's SfChart holds back series updates until
        /// ResumeSeriesNotification is called, but here nothing is drawn, so there is nothing to
        /// hold back.
        /// </summary>
        public void SuspendSeriesNotification()
        {
        }

        /// <summary>
        /// Empty as well, while Syncfusion's SfChart applies the updates held back since
        /// SuspendSeriesNotification.
        /// </summary>
        public void ResumeSeriesNotification()
        {
        }
    }
}
