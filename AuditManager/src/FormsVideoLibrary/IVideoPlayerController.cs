/*
 * Lets a video player expose and update its playback status, one of three VideoStatus states, and
 * its duration.
 */
using System;

namespace FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }
        TimeSpan Duration { get; set; }
    }

    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }

}
