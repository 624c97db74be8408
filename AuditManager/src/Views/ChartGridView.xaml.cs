/*
 * Positions four chart elements proportionally inside their AbsoluteLayout by device idiom when
 * the view is constructed: phones get full-width, half-height slots, while tablets and desktops
 * get half-width, full-height slots; other idioms keep their XAML bounds.
 */
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class ChartGridView : ContentView
    {
        public ChartGridView()
        {
            InitializeComponent();

            // With AbsoluteLayoutFlags.All, every Rectangle value is a fraction of the parent, and
            // x or y of 1 aligns the element's far edge with the parent's far edge.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                AbsoluteLayout.SetLayoutBounds(FirstStackChart, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(FirstStackChart, AbsoluteLayoutFlags.All);

                // Example: in a parent 800 high, height 0.5 gives 400, and y 1 places the top at
                // (800 − 400) × 1 = 400, the bottom half.
                AbsoluteLayout.SetLayoutBounds(SecondStackChart, new Rectangle(1, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(SecondStackChart, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(ThirdStackChart, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(ThirdStackChart, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(FourthStackChart, new Rectangle(1, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutFlags(FourthStackChart, AbsoluteLayoutFlags.All);
            }
            // Here x 1 with width 0.5 puts the element in the right half.
            if (Device.Idiom == TargetIdiom.Tablet ||
                Device.Idiom == TargetIdiom.Desktop)
            {
                AbsoluteLayout.SetLayoutBounds(FirstStackChart, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(FirstStackChart, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(SecondStackChart, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(SecondStackChart, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(ThirdStackChart, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(ThirdStackChart, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(FourthStackChart, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(FourthStackChart, AbsoluteLayoutFlags.All);
            }
        }

        /// <summary>
        /// Only defers to the base, so layout comes entirely from the bounds set in the
        /// constructor.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
    }
}
