/*
 * What a VideoPlayer plays; FileVideoSource is a video file on the device.
 */
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public abstract class VideoSource : Element
    {
    }

    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource), null);

        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
    }
}
