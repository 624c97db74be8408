/*
 * Handles selection changes in the page's combo boxes by writing the effect back into Modello.
 * Picking an item whose Ordine is 0 clears the bound selection. An item with a GGRisoluzione value
 * updates the resolution date. A change in comboAttributi4 reloads the state list and drops a
 * state no longer in it. The attachment list's visibility is then recomputed.
 */
using AuditManager.Models.Tables;
using Syncfusion.XForms.ComboBox;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                // Only RisposteDettaglioAttributo values are handled, so a null or other value
                // skips straight to the visibility check.
                if (e.Value is RisposteDettaglioAttributo)
                {
                    if ((e.Value as RisposteDettaglioAttributo).Ordine == 0)
                    {
                        // The sender is matched against each known combo; any other SfComboBox has
                        // its own SelectedItem cleared instead.
                        if (sender == comboAttributi1)
                        {
                            Modello.SelectedAttributo1 = null;
                        }
                        else if (sender == comboAttributi2)
                        {
                            Modello.SelectedAttributo2 = null;
                        }
                        else if (sender == comboAttributi3)
                        {
                            Modello.SelectedAttributo3 = null;
                        }
                        else if (sender == comboAttributi4)
                        {
                            Modello.SelectedAttributo4 = null;
                        }
                        else if (sender == comboAttributi5)
                        {
                            Modello.SelectedAttributo5 = null;
                        }
                        else if (sender == comboStati)
                        {
                            Modello.Stato = null;
                        }
                        else
                        {
                            (sender as SfComboBox).SelectedItem = null;
                        }
                    }

                    if ((e.Value as RisposteDettaglioAttributo).GGRisoluzione != null)
                    {
                        // For example, a GGRisoluzione of 5 passes 5 days to
                        // UpdateDataRisoluzione.
                        int gg = (e.Value as RisposteDettaglioAttributo).GGRisoluzione.Value;
                        Modello.UpdateDataRisoluzione(gg);
                    }
                if(sender == comboAttributi4 && Modello.IsVisibleStato)
                    {
                        Modello.GestStati((e.Value as RisposteDettaglioAttributo).IdRisposteDettaglioAttributo);
                        // After GestStati rebuilds ListaStati, a current Stato whose IdStatoNC is
                        // not among them is reset.
                        if(Modello.Stato != null && !Modello.ListaStati.Any(a=> a.IdStatoNC == Modello.Stato.IdStatoNC))
                        {
                            Modello.Stato = null;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // This step runs even when the handling above throws, since the catch does nothing. A
            // Dettaglio with items uses the update check, otherwise the insert check.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormUpdate() && (Modello.AllegatiDisponibili.Count() > 0);
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormInsert() && (Modello.AllegatiDisponibili.Count() > 0);
            }
        }
    }
}
