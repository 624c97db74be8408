/*
 * Declares the server calls: login and logout, database sync, fetching and posting data under an
 * operation Guid, uploading a file stream, and work-list notifications. Most calls wrap their
 * result in ApiResponse, holding a bool or, for login, an AuditUtenti; NotificaListaOldAsync
 * returns a bare bool instead.
 */
using AuditManager.Models;
using AuditManager.Models.Sync;
using AuditManager.Models.Tables;
using AuditManager.Shared.Types;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    public interface INetworkService
    {
        Task<ApiResponse<AuditUtenti>> LoginService(LoginModel lm);

        Task<ApiResponse<bool>> LogoutService();

        Task<ApiResponse<bool>> SyncDatabaseService(bool isLogin);

        Task<ApiResponse<bool>> GetCatenaTabelleAccessorieAsync(Guid codiceOperazione);

        Task<ApiResponse<bool>> PostSyncAsync(Guid codiceOperazione, Sync sync);

        Task<ApiResponse<bool>> GetCatenaAuditAsync(Guid codiceOperazione, bool isLogin);

        /// <summary>
        /// Unlike the other operation calls, this generic post takes the operation code as a
        /// string, together with a target URL and a header.
        /// </summary>
        Task<ApiResponse<bool>> PostAsync<T>(string url, T data, string header, string codiceOperazione);

        Task<ApiResponse<bool>> PostDatabase(Guid codiceOperazione);

        Task<ApiResponse<bool>> UploadFileAsync(Stream file, string fileName, string fileType);

        Task<bool> NotificaListaOldAsync(int idAudit, int? idCategoria, string pageLink);

        Task<ApiResponse<bool>> NotificaListaNewAsync(int idAudit, int? idCategoria, string pageLink);
    }
}
