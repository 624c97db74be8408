// Stand-in for HtmlLabel (HtmlLabel.Forms.Plugin): a Label whose Text holds HTML. Nothing is
// rendered, so the markup stays as it is in Text.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}

namespace LabelHtml.Forms.Plugin.Droid
{
    public static class HtmlLabelRenderer
    {
        public static void Initialize()
        {
        }
    }
}
