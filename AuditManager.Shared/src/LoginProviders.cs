/*
 * Holds login provider names as compile-time string constants, usable as switch labels or
 * attribute arguments.
 */
namespace AuditManager.Shared.Types
{
    public static class LoginProviders
    {
        public const string APPLICATIVE = "";
        public const string LOCALDOMAIN = "LocalDomain";
        public const string GOOGLE = "Google";
        public const string MICROSOFTAZUREAD = "OpenIdConnect";
    }
}
