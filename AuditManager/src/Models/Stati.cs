/*
 * Audit, question and non-conformity states under the names the view models use. The values are
 * the ids stored in the database: Stati.IdStato (1 to start, 2 opened, 3 in progress,
 * 4 completed), AuditDomandeRisposte.StatoDomanda (0 to do, 1 answered) and
 * StatiDomandeRisposteDettaglio.IdStatoNC (1 open, 3 closed).
 */
namespace AuditManager.Models
{
    public enum StatoAudit
    {
        Lavorazione = 3,
        InEsecuzione = 3,
        InCorso = 3,
        Completato = 4,
        Eseguito = 4
    }

    public enum AuditStatus
    {
        Progress = 3
    }

    public enum EnumStatiAudit
    {
        InCompilazione = 3,
        Concluso = 4
    }

    public enum AuditStato
    {
        Completato = 4
    }

    public enum QuestionStatus
    {
        ToDo = 0,
        Completed = 1
    }

    public enum EnumStatiNC
    {
        Aperta = 1
    }

    /// <summary>
    /// Side of a roll/pitch non-conformity (1 primary, 2 secondary) and the IdStatoNC it is given
    /// (open or closed).
    /// </summary>
    public enum EnumTipoNC
    {
        PRIMARIA = 1,
        SECONDARIA = 2,
        APERTO = 1,
        CHIUSO = 3
    }
}
