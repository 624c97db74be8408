/*
 * Tracks which audit records stored on the device still need to be uploaded, and flags them as
 * sent afterwards. Each record kind has a pair of methods. A Get...Post method reads the rows
 * whose Sincronizzato is false. The matching ...AfterPost method is called with those same rows
 * once the upload succeeds, sets the flag and timestamp, and writes them back. Hours worked are
 * handled differently: they are summed per audit and day, and marked as sent with a raw SQL
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models.Tables;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.DataSource;
using Plugin.Media;
using Plugin.Media.Abstractions;
using AuditManager.Shared.Helpers;
using System.Security.Cryptography;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        /// <summary>
        /// The items must be rows loaded from the table, because UpdateAllAsync matches them by
        /// primary key. Every row gets nearly the same local DateTime.Now.
        /// </summary>
        public async Task UpdateAuditEvidenzeAfterPost(List<AuditEvidenze> listaEvidenze)
        {
            // Select runs here only for its side effect. ToList forces the lazy sequence to run;
            // without it no flag would be set before the update.
            listaEvidenze.Select(s => {
                s.Sincronizzato = true;
                s.DataSincronizzato = DateTime.Now;
                return s;
            }).ToList();

            await databaseAsync.UpdateAllAsync(listaEvidenze);
            return;
        }
        public async Task<List<AuditGrigliaAllegati>> GetAuditGrigliaAllegatiPost()
        {
            // Returns every attachment not yet sent. An empty list means there is nothing to
            // upload.
            return await databaseAsync.Table<AuditGrigliaAllegati>().Where(w => w.Sincronizzato == false).ToListAsync();
        }
        public async Task UpdateAuditGrigliaAllegatiAfterPost(List<AuditGrigliaAllegati> listaGriglia)
        {
            listaGriglia.Select(s =>
            {
                s.Sincronizzato = true;
                s.DataSincronizzato = DateTime.Now;
                return s;
            }).ToList();

            await databaseAsync.UpdateAllAsync(listaGriglia);
            return;
        }
        public async Task<List<AuditRisposteFirme>> GetAuditRisposteFirmePost()
        {
            // NomeFirma is not read from storage; it is filled in here from PathFirma for each row
            // before returning, so PathFirma must be set on every unsent signature.
            var query = await databaseAsync.Table<AuditRisposteFirme>().Where(w => w.Sincronizzato == false).ToListAsync();

            foreach (var item in query)
            {
                // UWP paths use backslashes and the other platforms use forward slashes. The last
                // segment becomes the file name, for example ".../firme/f1.png" gives "f1.png". A
                // path with no separator is kept whole.
                if (Xamarin.Forms.Device.RuntimePlatform == "UWP")
                {
                    item.NomeFirma = item.PathFirma.Split('\\').LastOrDefault();
                }
                else
                {
                    item.NomeFirma = item.PathFirma.Split('/').LastOrDefault();
                }
            }

            return query;
        }
        public async Task UpdateAuditRisposteFirmeAfterPost(List<AuditRisposteFirme> listaRisposteFirme)
        {
            listaRisposteFirme.Select(s =>
            {
                s.Sincronizzato = true;
                s.DataSincronizzato = DateTime.Now;
                return s;
            }).ToList();

            await databaseAsync.UpdateAllAsync(listaRisposteFirme);
            return;
        }
        public async Task<List<AuditDocumentiEsaminati>> GetAuditDocumentiEsaminatiPost()
        {
            return await databaseAsync.Table<AuditDocumentiEsaminati>().Where(w => w.Sincronizzato == false).ToListAsync();
        }
        public async Task UpdateAuditDocumentiEsaminatiAfterPost(List<AuditDocumentiEsaminati> listaDocumentiEsaminati)
        {
            listaDocumentiEsaminati.Select(s =>
            {
                s.Sincronizzato = true;
                s.DataSincronizzato = DateTime.Now;
                return s;
            }).ToList();

            await databaseAsync.UpdateAllAsync(listaDocumentiEsaminati);
            return;
        }
        public async Task<List<AuditDatiRollPitch>> GetAuditDatiRollPitchPost()
        {
            return await databaseAsync.Table<AuditDatiRollPitch>().Where(w => w.Sincronizzato == false).ToListAsync();
        }
        public async Task UpdateAuditDatiRollPitchAfterPost(List<AuditDatiRollPitch> listaDatiRollPitch)
        {
            listaDatiRollPitch.Select(s =>
            {
                s.Sincronizzato = true;
                s.DataSincronizzato = DateTime.Now;
                return s;
            }).ToList();

            await databaseAsync.UpdateAllAsync(listaDatiRollPitch);
            return;
        }
        /// <summary>
        /// Returns one record per audit and day, not one per stored row. Inactive rows are left
        /// out, and the seconds are summed. For example, unsent rows with PKID 3 (600 s) and PKID 7
        /// (900 s) for the same audit and day come back as one record with PKID 7 and 1500 s.
        /// </summary>
        public async Task<List<AuditOreLavorate>> GetAuditOreLavoratePost()
        {
            // Estraggo Max PKID Per Raggruppare in base a Audti e Giorni, in questo modo l'aggiornamento della singola entità posso identificarla con il suo PKID
            string selectOreLavorate = "SELECT MAX(PKID) AS PKID, IdAudit, GiornoLavoro, SUM(SecondiLavoro) AS SecondiLavoro FROM AuditOreLavorate " +
                                                                        "WHERE Sincronizzato = 0 AND Attivo = 1 " +
                                                                        "GROUP BY IdAudit, GiornoLavoro " +
                                                                        "ORDER BY IdAudit, GiornoLavoro";
            return await databaseAsync.QueryAsync<AuditOreLavorate>(selectOreLavorate); 
        }
        /// <summary>
        /// The PKID in each record is the highest one of its group, so the update marks every older
        /// unsent row of that audit and day. A row inserted after the read gets a higher PKID and
        /// stays unsent, ready for the next upload. DataSincronizzato is not set on this path.
        /// </summary>
        public async Task UpdateAuditOreLavorateAfterPost(List<AuditOreLavorate> listaOreLavorate)
        { 
            string updateOreLavorate = "UPDATE AuditOreLavorate SET Sincronizzato = 1 WHERE IdAudit = ? AND GiornoLavoro = ? AND Sincronizzato = 0 AND PKID <= ?";

            foreach (var item in listaOreLavorate)
            {
                // Continuing the example, rows 3 and 7 are flagged, and a row 9 added in the
                // meantime is not. The filter does not check Attivo, so inactive rows with a lower
                // PKID are flagged as well.
                await databaseAsync.ExecuteAsync(updateOreLavorate, new object[] { item.IdAudit, item.GiornoLavoro, item.PKID });
            }                                                                        
        }
    }    
}
