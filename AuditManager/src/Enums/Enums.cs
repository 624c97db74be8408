/*
 * Ids used by the detail pages: NC states (StatiDomandeRisposteDettaglio.IdStatoNC), the coded
 * entry mode of TipiAudit.TipoInserimentoNC, the in-progress audit state and the question types
 * (TipiDomande.IdTipoDomanda) whose answer follows their NCs.
 */
namespace AuditManager.Enums
{
    public enum StatoCriticita
    {
        Verde = 1,
        Rossa = 3,
        Gialla = 4,
        RossaCrit = 5,
        GialloCrit = 6
    }

    public enum TipoDettaglioNC
    {
        /// <summary>
        /// Coded entries only (TipoInserimentoNC 3; 4 also opens the coded page but lists every entry)
        /// </summary>
        Codificato = 3
    }

    public enum eStatoAudit
    {
        willBeCompleted = 3
    }

    public enum eTipoDomanda
    {
        Checkbox = 1,
        CheckObbligatorio = 2,
        Checklist = 9,
        Richiesta = 10,
        FollowUp = 11
    }
}
