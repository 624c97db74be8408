/*
 * One report section: a category description with its list of question rows.
 */
using System.Collections.Generic;

namespace AuditManager.Models.Stampa
{
    public class DatiStampa
    {
        public string DesCategoria { get; set; }
        public List<DomandaStampa> Domande { get; set; }
    }
}
