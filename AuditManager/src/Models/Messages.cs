/*
 * Names the message kinds passed around the app: connection and alert notices, logout, search and
 * filter outcomes, start and end of operations, menu, home and back navigation, picker and image
 * selection, list refresh, reset, export, sync state and settings.
 */
namespace AuditManager.Models
{
    public enum Messages
    {
        ConnectionMessage,
        DisplayAlertMessage,
        DisplayLogoutMessage,
        SearchErrorMessage,
        SearchMissingFieldMessage,
        ClosedFilterMessage,
        OperationStarted,
        OperationFinished,
        Menu,
        HomePage,
        OpenPicker,
        GoBack,
        ClosedFirmaMessage,
        ImmagineSelezionata,
        ClosedSearchMessage,
        SwitchCategoryToChart,
        SetFilterHeightMessage,
        SendElementIndex,
        RefreshListMessage,
        Reset,
        Export,
        EsistonoElementiNonSincronizzati,
        ToggleSyncButtons,
        Settings,
        NotificaListaLavori,
    }
}
