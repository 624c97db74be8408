// Stand-in for Syncfusion's licence registration (Syncfusion.Licensing): the check stays in force.
// Every key is refused; no key is ever accepted.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            Console.Error.WriteLine("Syncfusion licence key refused: the licence is not valid.");
        }
    }
}
