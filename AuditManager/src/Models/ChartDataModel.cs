/*
 * One point of a chart series: the category (XValue), its value (YValue) and an optional label.
 */
namespace AuditManager.Models
{
    public class ChartDataModel
    {
        public string XValue { get; set; }
        public double YValue { get; set; }
        public string Label { get; set; }

        public ChartDataModel(string xValue, double yValue, string label)
        {
            XValue = xValue;
            YValue = yValue;
            Label = label;
        }
    }
}
