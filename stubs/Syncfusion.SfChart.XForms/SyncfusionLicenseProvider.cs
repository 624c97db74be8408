// Stand-in for Syncfusion's licence registration (Syncfusion.Licensing): the check stays in force.
// Every key is refused and the licence is recorded as not valid; no key is ever accepted.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static bool IsLicenseValid { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            IsLicenseValid = false;
            Console.Error.WriteLine("Syncfusion licence key refused: the licence is not valid.");
        }
    }
}
