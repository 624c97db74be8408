/*
 * Holds the fixed names and values that the app and its backend agree on. These include the
 * backend addresses built from one root, path segment and method names, and the local database
 * file with its table-model location. They also include date patterns, vibration lengths, resource
 * and image names, inclinometer file names, global-parameter keys with default orderings, and the
 * ids of the button question types. Only the three URL fields are computed, once, when the class
 * is first touched. Every other member is a compile-time constant that is copied into the
 * assemblies that use it, so changing one needs those assemblies rebuilt.
 */
using System;

namespace AuditManager.Shared.Constants
{
    /// <summary>
    /// Names and values the app and its backend share. RootUrl is the one place that says where
    /// the backend is; the setting AUDITMANAGER_ROOT_URL overrides it.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Read once in the static initializer, so setting AUDITMANAGER_ROOT_URL after the class is
        /// first used changes nothing. Only a missing variable falls back to the default; a
        /// variable set to an empty string gives an empty root and a BaseUrl of "/{0}/{1}".
        /// </summary>
        public static readonly string RootUrl = Environment.GetEnvironmentVariable("AUDITMANAGER_ROOT_URL") ?? "http://localhost:5080";
        public static readonly string BaseUrl = RootUrl + "/{0}/{1}";
        public static readonly string ApacheRootUrl = RootUrl + "/legacy";

        public const string AccountUrl = "Account";
        public const string SyncUrl = "Sync";
        public const string ApiUrl = "Api";
        public const string DownloadUrl = "Download";

        public const string LoginMethod = "Login";
        public const string LogoutMethod = "Logout";
        public const string SyncTabelleAccessorieMethod = "SyncTabelleAccessorie";
        public const string PostSyncTabelleAccessoorieMethod = "PostSyncTabelleAccessorie";
        public const string SyncCatenaAuditMethod = "SyncCatenaAudit";
        public const string PostSyncCatenaAuditMethod = "PostSyncCatenaAudit";
        public const string SyncCatenaAuditProgressMethod = "SyncCatenaAuditProgress";
        public const string PostSyncCatenaAuditProgressMethod = "PostSyncCatenaAuditProgress";
        public const string SyncAuditDisassociatiMethod = "SyncAuditDisassociati";
        public const string PostSyncAuditDisassociatiMethod = "PostSyncAuditDisassociati";
        public const string SyncAuditCancellatiMethod = "SyncAuditCancellati";
        public const string PostSyncAuditCancellatiMethod = "PostSyncAuditCancellati";
        public const string SyncAllegatiNoUploadMethod = "SyncAllegatiNoUpload";
        public const string PostSyncDatabaseMethod = "PostSyncDatabase";
        public const string SendListaLavoriMethod = "SendListaLavori";
        public const string UploadFilesMethod = "UploadFiles";
        public const string DownloadFilesMethod = "DownloadFiles";

        public const string Secret = "AuditManager-jwt-signing-secret-2026";
        public const string PasswordCipher = "AuditManager-password-pass-phrase";

        public const string AppCenterAndroidKey = "00000000-0000-0000-0000-000000000001";
        public const string AppCenterUWPKey = "00000000-0000-0000-0000-000000000002";
        public const string AppCenteriOsKey = "00000000-0000-0000-0000-000000000003";

        public const string PrivacyPolicyLink = "https://www.example.com/privacy";

        public const string DatabaseFolder = "Database";
        public const string DatabaseName = "AuditManager.db3";
        /// <summary>
        /// The assembly and namespace are plain strings the compiler does not check, so a rename of
        /// either must be matched here by hand.
        /// </summary>
        public const string DatabaseAssembly = "AuditManager.Models";
        public const string DatabaseNameSpace = "AuditManager.Models.Tables";

        /// <summary>
        /// Custom .NET patterns with a 24-hour HH. In the two display patterns "/" becomes the
        /// culture's date separator unless an invariant culture is passed. DateTimeFormatAttach has
        /// no separators and always gives 14 digits, so its texts sort in time order.
        /// </summary>
        public const string DateTimeFormat = "dd/MM/yyyy";
        public const string DateTimeFormatAttach = "yyyyMMddHHmmss";
        public const string DateTimeFormatFull = "dd/MM/yyyy HH:mm:ss";

        public static readonly TimeSpan VibrateTime = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan ShortVibrateTime = TimeSpan.FromMilliseconds(100);

        // App resource keys of colours
        public const string ColoreBianco = "WhiteColor";
        public const string ColoreNero = "BlackColor";
        public const string ColoreInactive = "TabInactiveTextColor";
        public const string ColoreRispostaOK = "ColoreRispostaOK";
        public const string ColoreRispostaKO = "ColoreRispostaKO";
        public const string ColoreRispostaNA = "ColoreRispostaNA";
        public const string ColoreRispostaNT = "ColoreRispostaNT";

        public const string ImmagineFiltroAcceso = "icon_filtro_acceso.png";
        public const string ImmagineFiltroSpentoLight = "icon_filtro_spento_light.png";
        public const string ImmagineFirmaPiena = "icon_firma_piena.png";
        public const string ImmagineFirmaVuota = "icon_firma_vuota.png";
        public const string PlaceholderFirmaVuota = "firma_vuota.png";

        // Inclinometer files
        public const string ConfigFolderName = "Angolometro";
        public const string ConfigFileName = "config.txt";
        public const string ErrorFileName = "errore.txt";
        public const string OutputFileNameDef = "output.csv";
        public const string OutputFileNameSenzaMedie = "output_senza_medie.csv";
        public const string OutputFileNamePrimaPassata = "output_prima_passata.csv";
        public const string OutputFileNamePerc = "output_percentuali.csv";

        public const string ConstAuditors = "Auditor";

        // ParametriGlobali.DescParametro keys
        public const string ConstChkChiusuraAudit = "ChkChiusuraAudit";
        public const string ConstCustomPrevedeNC = "CustomPrevedeNC";
        public const string ConstCustomPrevedeProcessoRequisito = "CustomPrevedeProcessoRequisito";
        public const string ConstEreditaInfoNote = "EreditaInfoNote";
        public const string ConstFirmaAudit = "FirmaAudit";
        public const string ConstOrdinamentoChecklist = "OrdinamentoChecklist";
        public const string ConstOrdinamentoQuestionario = "OrdinamentoQuestionario";
        public const string ConstPortaAngolometro = "PortaAngolometro";
        public const string ConstQrNc = "QrNc";
        public const string ConstQrQuestion = "QrQuestion";
        public const string ConstTerzoGrafico = "TerzoGrafico";
        public const string ConstQuartoGrafico = "QuartoGrafico";
        public const string ConstRisposteAttachReq = "RisposteAttachReq";
        public const string ConstUsaAttributo4 = "UsaAttributo4";
        public const string ConstValoreDaValutare = "ValoreDaValutare";
        public const string ConstDtUltimoAggiornamento = "DtUltimoAggiornamento";

        /// <summary>
        /// Each has the form of an SQL ORDER BY term: a column followed by ASC.
        /// </summary>
        public const string DefaultOrdinamentoChecklist = "IdCheckList ASC";
        public const string DefaultOrdinamentoQuestionario = "IdDomanda ASC";

        /// <summary>
        /// Button question types (TipiDomande.IdTipoDomanda).
        /// </summary>
        public enum TipoDomande
        {
            /// <summary>
            /// The explicit values are the QuestionTypes ids 1, 2, 9, 10 and 11 (SceltaSingola,
            /// SceltaMultipla, SceltaMultiplaEmoticons, SceltaSingolaEmoticons,
            /// SceltaDatoDescrittivo), so a cast between the two enums keeps the id. The other
            /// QuestionTypes values have no member here.
            /// </summary>
            OFF_ON = 1,
            SÌ_NO_ON_NA = 2,
            SÌ_NO_ON_NA_OFF = 9,
            NE_MI_OV = 10,
            NE_MO_NA = 11
        }
    }
}
