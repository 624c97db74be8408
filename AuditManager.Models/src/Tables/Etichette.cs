/*
 * Maps the replicated Etichette table, which holds a ValoreEtichetta for each CodEtichetta
 * together with CodLingua and IdCliente. Strings are stored as given, without HTML decoding.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Etichette")]
    [TableReplication(Replicate = true)]
    public class Etichette : BaseTable
    {
        //Etichette
        [NotNull] public string CodEtichetta { get; set; }
        public string DescEtichetta { get; set; }
        [NotNull] public string ValoreEtichetta { get; set; }
        [NotNull] public string CodLingua { get; set; }
        public string DescLingua { get; set; }
        [NotNull] public int IdCliente { get; set; }
    }
}
