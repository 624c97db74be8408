/*
 * Handles selection changes on the attribute and state combo boxes of the evidence detail page. An
 * answer with Ordine 0 clears the bound selection for that combo, and an answer carrying
 * GGRisoluzione updates the resolution date. A pick in the fourth attribute combo rebuilds the
 * state list and drops a chosen state that is no longer listed. Failures are only logged, and
 * attachment-list visibility is then recomputed.
 */
using System;
using System.Linq;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using AuditManager.Shared.Helpers;
using Plugin.Media;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.List;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        private void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                // Only RisposteDettaglioAttributo values are processed; any other value goes
                // straight to the visibility recalculation.
                if (e.Value is RisposteDettaglioAttributo)
                {
                    // An Ordine of 0 is treated as "no selection", so the model property bound to
                    // the sending combo is set to null.
                    if ((e.Value as RisposteDettaglioAttributo).Ordine == 0)
                    {

                        if (sender == comboAttributi1)
                        {
                            Modello.SelectedAttributo1 = null;
                        } else if (sender == comboAttributi2)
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

                    // This runs even after an Ordine 0 clear, so such an entry can still change
                    // the resolution date.
                    if ((e.Value as RisposteDettaglioAttributo).GGRisoluzione.HasValue)
                    {
                        var data = (e.Value as RisposteDettaglioAttributo).GGRisoluzione.Value;
                        Modello.UpdateDataRisoluzione(data);
                    }

                    // Only the fourth attribute combo drives the state list, and only while the
                    // state field is visible.
                    if (sender == comboAttributi4 && Modello.IsVisibleStato)
                    {
                        Modello.GestStati((e.Value as RisposteDettaglioAttributo).IdRisposteDettaglioAttributo);

                        // After GestStati, a previously chosen state whose IdStatoNC is missing
                        // from the new ListaStati is cleared.
                        if (Modello.Stato != null && !Modello.ListaStati.Any(a => a.IdStatoNC == Modello.Stato.IdStatoNC))
                        {
                            Modello.Stato = null;
                        }

                    }


                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to debug output, so the visibility update below
                // still runs.
                System.Diagnostics.Debug.WriteLine(ex);
            }

            // Dettaglio with items selects the update check, otherwise the insert check; either
            // way at least one available attachment is also needed.
            if (Modello.Dettaglio != null && Modello.Dettaglio.Count() > 0)
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaUpdate() && Modello.AllegatiDisponibili.Count() > 0;
            }
            else
            {
                Modello.ListaAllegatiVisibile = Modello.CheckFormEvidenzaInsert() && Modello.AllegatiDisponibili.Count() > 0;
            }
        }
    }
}
