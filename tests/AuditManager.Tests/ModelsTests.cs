/*
 * Checks two model rules without any UI: how Sync.UpdateSyncValues sets its per-table flags and
 * update date, and how AuditAllegatiRisposta.GetImmagine picks an attachment's picture. The flags
 * are found by reflection, so a new Sync property is covered as soon as it has an
 * ExcludeAttribute.
 */
using System.Linq;
using System.Reflection;
using AuditManager.Models.Tables;
using AuditManager.Shared.Attributes;
using Xunit;

namespace AuditManager.Tests
{
    public class ModelsTests
    {
        /// <summary>
        /// Every public Sync property needs an ExcludeAttribute, because GetCustomAttribute returns
        /// null when the attribute is missing and the filter would then throw.
        /// </summary>
        static PropertyInfo[] TableFlags() => typeof(Models.Sync.Sync).GetProperties()
            .Where(p => !p.GetCustomAttribute<ExcludeAttribute>().Exclude).ToArray();

        [Fact]
        public void UpdateSyncValuesSetsEveryTableFlagButValoriRispostaAndEtichette()
        {
            var sync = new Models.Sync.Sync();
            sync.UpdateSyncValues(true);
            Assert.Null(sync.DataUltimoAggiornamento);
            foreach (var flag in TableFlags())
                Assert.Equal(flag.Name != "ValoriRisposta" && flag.Name != "Etichette", (bool)flag.GetValue(sync));

            sync.ValoriRisposta = true;
            sync.UpdateSyncValues(false);
            Assert.NotNull(sync.DataUltimoAggiornamento);
            Assert.True(sync.ValoriRisposta);
            Assert.DoesNotContain(TableFlags(), f => f.Name != "ValoriRisposta" && (bool)f.GetValue(sync));
        }

        [Fact]
        public void AttachmentImageFollowsTypeThenFileAndDownloadState()
        {
            // The Evidenza type wins over any path. With no type, a downloaded PDF gets the PDF
            // icon, while a downloaded file-system PNG is shown as itself.
            Assert.Equal("icon_azioni_evidenze_dark.png", new AuditAllegatiRisposta { TipoAllegato = "Evidenza" }.GetImmagine());
            Assert.Equal("x/a.png", new AuditAllegatiRisposta { TipoAllegato = "FileSystem", PathAllegato = "x/a.png", Scaricato = true }.GetImmagine());
            Assert.Equal("icon_pdf_big.png", new AuditAllegatiRisposta { PathAllegato = "x/a.pdf", Scaricato = true }.GetImmagine());
        }
    }
}
