// Stand-in for MediaManager (the cross-platform media player): the app only initialises it at
// start, which is written to standard output.
using System;

namespace MediaManager
{
    public interface IMediaManager
    {
        void Init();
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }

    public class MediaManagerImplementation : IMediaManager
    {
        public void Init()
        {
            Console.WriteLine("MEDIAMANAGER: initialised");
        }
    }
}
