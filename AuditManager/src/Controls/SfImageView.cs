/*
 * Xamarin.Forms Image whose InvalidateMeasure override does nothing and skips the base call.
 */
using Xamarin.Forms;

namespace AuditManager.Controls
{
    public class SfImageView : Image
    {
        public SfImageView() 
        {

        }

        protected override void InvalidateMeasure() { 
        }

    }
}
