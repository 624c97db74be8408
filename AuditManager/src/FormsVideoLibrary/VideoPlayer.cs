/*
 * View that plays a video: Source says what to play, AreTransportControlsEnabled whether the
 * platform shows its play/pause controls. A platform renderer does the playing and reports
 * Status and Duration back through IVideoPlayerController.
 */
using System;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public class VideoPlayer : View, IVideoPlayerController
    {
        public static readonly BindableProperty AreTransportControlsEnabledProperty = BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(VideoPlayer), true);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady);
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero);

        public bool AreTransportControlsEnabled { get => (bool)GetValue(AreTransportControlsEnabledProperty); set => SetValue(AreTransportControlsEnabledProperty, value); }
        public VideoSource Source { get => (VideoSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public VideoStatus Status { get => (VideoStatus)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }
        public TimeSpan Duration { get => (TimeSpan)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
    }
}
