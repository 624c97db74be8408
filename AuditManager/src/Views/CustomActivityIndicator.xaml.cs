/*
 * Spins the Wrapper element as a loading indicator. Start builds a one-second animation that turns
 * Wrapper fully around the Y axis and then the X axis, repeating while _playing is true. Stop
 * clears that flag to end the loop.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomActivityIndicator : ContentView
    {
        private bool _playing;
        private Animation _animation;
        private Animation _animation1;
        private Animation _animation2;
        public CustomActivityIndicator()
        {
            InitializeComponent();
        }
        public void Start()
        {            
            _animation = new Animation();
            _animation1 = new Animation((d) => Wrapper.RotationY = d, 0, 360, Easing.Linear);
            _animation2 = new Animation((d) => Wrapper.RotationX = d, 0, 360, Easing.Linear);

            // Each child gets half of the parent's 1000 ms, so each 0–360 degree turn takes 500
            // ms.
            _animation.Add(0.0, 0.5, _animation1);
            _animation.Add(0.5, 1.0, _animation2);

            _playing = true;

            // start the animation;
            _animation.Commit(Wrapper, "Loop", 16, 1000, null, null, () => _playing);
        }
        public void Stop() {
            // The repeat callback reads this flag only when a cycle ends, so the current pass
            // finishes before the rotation stops.
            _playing = false;
            _animation = null;
        }
    }
}
