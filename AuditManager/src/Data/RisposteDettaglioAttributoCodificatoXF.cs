/*
 * Wraps a stored answer option for Xamarin.Forms views by adding a selected flag that raises a
 * change notification, three colours read from app resources, and the text to show. The copy
 * constructor carries over the stored fields from an existing option. It then sets the same
 * colours and display text as the parameterless constructor, so items built either way look alike.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using System;
using System.Linq;
using Xamarin.Forms;

namespace AuditManager.Data
{
    /// <summary>
    /// Answer option for views, adding selection state, colours and a display text.
    /// </summary>
    public class RisposteDettaglioAttributoCodificatoXF : RisposteDettaglioAttributo
    {
        public bool Codificato { get; set; }

        #region Private Fields

        private bool isSelected;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Only this property raises a change notification, so a bound view updates when selection
        /// changes; later changes to the colours or TestoVisualizzato are not signalled.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Set by both constructors from the description.
        /// </summary>
        public string TestoVisualizzato { get; set; }

        /// <summary>
        /// Colours are set once at construction: active is white, inactive uses the inactive
        /// resource, and selected uses the FirstMainColor resource.
        /// </summary>
        public Color ColoreAttivo { get; set; }
        public Color ColoreDisattivo { get; set; }
        public Color ColoreSelezionato { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public RisposteDettaglioAttributoCodificatoXF()
        {
            ColoreAttivo = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            ColoreDisattivo = FunctionsHelper.GetColorFromResource(Constants.ColoreInactive);
            ColoreSelezionato = FunctionsHelper.GetColorFromResource("FirstMainColor");
            // Shows the text before the first "|||"; for "Yes|||Y" that is "Yes". An empty
            // description gives null.
            TestoVisualizzato = DescRisposteDettaglioAttributo.Split(new string[] { "|||" },
                                               StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        /// <summary>
        /// Copies the stored answer option and adds the view colours.
        /// </summary>
        public RisposteDettaglioAttributoCodificatoXF(RisposteDettaglioAttributo rda)
        {
            // Copies the stored fields one by one; a field added to the base type is not carried
            // over unless it is also assigned here.
            Attivo = rda.Attivo;
            CodRisposteDettaglioAttributo = rda.CodRisposteDettaglioAttributo;
            DescRisposteDettaglioAttributo = rda.DescRisposteDettaglioAttributo;
            GGRisoluzione = rda.GGRisoluzione;
            IdRisposteDettaglioAttributo = rda.IdRisposteDettaglioAttributo;
            IdRisposteDettaglioMacroAttributo = rda.IdRisposteDettaglioMacroAttributo;
            MotiviDisponibili = rda.MotiviDisponibili;
            Ordine = rda.Ordine;
            PesoAttributoDomande = rda.PesoAttributoDomande;
            PKID = rda.PKID;
            ColoreAttivo = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            ColoreDisattivo = FunctionsHelper.GetColorFromResource(Constants.ColoreInactive);
            ColoreSelezionato = FunctionsHelper.GetColorFromResource("FirstMainColor");
            // A null description on rda throws here.
            TestoVisualizzato = rda.DescRisposteDettaglioAttributo.Split(new string[] { "|||" }, 
                                                                      StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        #endregion Public Constructors
    }
}
