namespace AuditManager.Shared.Types
{
    /// <summary>
    /// Envelope of every backend answer; IsSuccess follows Status.
    /// </summary>
    public class ApiResponse<T>
    {
        public T Response { get; set; }
        public ApiStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSuccess => Status == ApiStatus.Succeeded;
    }

    /// <summary>
    /// Outcome of a backend call. Names that mean the same outcome share one value.
    /// </summary>
    public enum ApiStatus
    {
        Succeeded = 0,
        Success = Succeeded,
        Failed = 1,
        Error = Failed,
        NotAvailable = 2,
        NoConnectivity = NotAvailable,
        NoConnection = NotAvailable,
        NotNetwork = NotAvailable,
        SyncError = Failed,
        AlreadyRunning = 4,
        SyncInProgress = AlreadyRunning,
        Unauthorized = 5,
        Unauthorised = Unauthorized
    }

    /// <summary>
    /// Question types, as TipiDomande.IdTipoDomanda: the button types answer "0" to "3", the
    /// others take a free value.
    /// </summary>
    public enum QuestionTypes
    {
        SceltaSingola = 1,
        SceltaMultipla = 2,
        CampoModificabile = 3,
        DatoDescrittivo = 4,
        Geo = 5,
        Galleria = 6,
        Destinazioni = 7,
        Consegne = 8,
        SceltaMultiplaEmoticons = 9,
        SceltaSingolaEmoticons = 10,
        SceltaDatoDescrittivo = 11
    }
}
