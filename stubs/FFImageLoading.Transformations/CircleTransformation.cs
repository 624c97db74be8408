// Stand-in for FFImageLoading's CircleTransformation (FFImageLoading.Transformations): crops a
// CachedImage to a circle with an optional border. Nothing is drawn, so the border is only stored.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public double BorderSize { get; set; }

        public string BorderHexColor { get; set; }
    }
}
