/*
 * Adapts either an AuditPersone row or an AuditAuditor row into one AuditPersone-shaped object
 * that adds a TipoPersone label, so both sources can be shown through the same type.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;

namespace AuditManager.Data
{
    public class AuditorDetail : AuditPersone
    {
        #region Public Constructors

        public AuditorDetail()
        {
        }

        /// <summary>
        /// Copies the person's fields one to one and fixes TipoPersone to the auditors constant.
        /// NomeCognome joins name and surname with one space, so "A" and "B" give "A B".
        /// </summary>
        public AuditorDetail(AuditPersone persona)
        {
            PKID = persona.PKID;
            IdPersona = persona.IdPersona;
            IdAudit = persona.IdAudit;
            Nome = persona.Nome;
            Cognome = persona.Cognome;
            Telefono = persona.Telefono;
            Mail = persona.Mail;
            Immagine = persona.Immagine;
            Firma = persona.Firma;
            Messaggio = persona.Messaggio;
            MailVisibile = persona.MailVisibile;
            TelefonoVisibile = persona.TelefonoVisibile;
            MessaggioVisibile = persona.MessaggioVisibile;
            TipoPersone = Constants.ConstAuditors;
            NomeCognome = Nome + " " + Cognome;
        }

        /// <summary>
        /// Maps the auditor's own field names onto the shared ones: IdAuditor becomes IdPersona and
        /// CellulareAuditor fills Messaggio. TipoPersone comes from DescTipoAuditor, and image,
        /// signature and visibility flags are not set here.
        /// </summary>
        public AuditorDetail(AuditAuditor auditor)
        {
            PKID = auditor.PKID;
            IdPersona = auditor.IdAuditor;
            IdAudit = auditor.IdAudit;
            Nome = auditor.NomeAuditor;
            Cognome = auditor.CognomeAuditor;
            Telefono = auditor.TelefonoAuditor;
            Mail = auditor.EmailAuditor;
            Messaggio = auditor.CellulareAuditor;
            NomeCognome = Nome + " " + Cognome;
            TipoPersone = auditor.DescTipoAuditor;
        }

        #endregion Public Constructors

        #region Public Properties

        public string TipoPersone { get; set; }

        #endregion Public Properties
    }
}
