/*
 * Carries a file path and a DoUpdate flag together as one message.
 */
namespace AuditManager.Helpers
{
    internal class DownloadMessage
    {
        #region Public Properties

        public string FilePath { get; set; }

        public bool DoUpdate { get; set; }

        #endregion Public Properties
    }
}
