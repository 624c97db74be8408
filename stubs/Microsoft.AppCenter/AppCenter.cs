// Stand-in for Microsoft.AppCenter (+ .Analytics, .Crashes): telemetry. Nothing is sent anywhere;
// the start and each tracked error are written to standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("APPCENTER: started " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine("APPCENTER: error " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}
