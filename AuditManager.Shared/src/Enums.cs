namespace AuditManager.Shared.Types
{
    public enum Themes
    {
        Green, Blue, Red, Gold, White, Gray, Orange, Azure,
        theme1 = Green, theme2 = Blue, theme3 = Red, theme4 = Gold,
        theme5 = White, theme6 = Gray, theme7 = Orange, theme8 = Azure
    }

    /// <summary>
    /// Members carry implicit values from 0 in declaration order; adding entries anywhere but the
    /// end renumbers the rest.
    /// </summary>
    public enum Images
    {
        Soggetti,
        Categorie, // loghi vari
        Firme, // firme per le checklist
        Checklist,
        Icone, // per makers icons
        Utenti, // per firma utenti
        Persone, // per firma utenti
        FirmaAudit,
        Mappa,
        MappaNc,
        FirmePersone,
        Audit,
        Allegati,
        Categoria = Categorie,
        Mappe = Mappa,
        UtenteApp = Utenti,
        FirmaAppUtente = Firme,
        UtenteClient = Persone,
        FirmaClientePersona = FirmePersone
    }
}
