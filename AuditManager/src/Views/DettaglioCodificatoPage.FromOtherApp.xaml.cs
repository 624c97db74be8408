/*
 * Shows the detail of a single coded entry and its translation languages. The constructor loads
 * the entry through LiveApi, locks editing when the entry is not modifiable, and titles the page
 * with its code. It then fills the source segment with the codes for the entry's structure and
 * task type and with the source languages, and sets the first translation language. The page is
 * its own binding context. A row template shows a coloured dot next to a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuditManager.API;
using AuditManager.Models;
using AuditManager.Shared.Model;
using AuditManager.Views.Traduzione;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        #region PROPRIETA
                #endregion
        #region COSTRUTTORE

        /// <summary>
        /// dettaglio di una codifica
        /// </summary>
        /// <param name="idCodifica"></param>
        public DettaglioCodificatoPage(int idCodifica, int[] fonti, int[] traduzioni)
        {
            InitializeComponent();
            // Every later step reads from this loaded entry, so it must be assigned first.
            Memoria = LiveApi.GetCodificatoDettaglio(idCodifica);

            MemoriaBloccata = !Memoria.Modificabile;
            this.Title = Resources["Titolo"] + " [" + Memoria?.Codifica + "]";

            // An existing Fonte is kept, and a new one is created only when none is set.
            if (Fonte == null)
                Fonte = new SegmentoCommessaView();

            Fonte.Codifiche = LiveApi.GetCodificheByCommessaStruttura(Memoria.IdCommessaStruttura, Memoria.IdCommessaTaskTipo);
            Traduzione = new SegmentoCommessaView();
            if (fonti?.Length > 0)
            {
                // The first source id becomes the active source language, while every source name
                // is appended with a "; " separator.
                Fonte.Lingua = new LinguaEF() { IdLingua = fonti.First() };
                foreach (var item in fonti)
                {
                    var lingua = LiveApi.GetLingua(item);
                    Fonte.ListaFonti += lingua.Lingua + "; ";
                }
                // Drops the trailing separator, for example "A; B; " becomes "A; B".
                Fonte.ListaFonti = Fonte.ListaFonti.Remove(Fonte.ListaFonti.Count() - 2);
            }
            // First() throws when traduzioni is empty, so at least one translation id is required.
            Traduzione.Lingua = new LinguaEF() { IdLingua = traduzioni.First() };
            Traduzione.ListaLingue = traduzioni;
            this.BindingContext = this;
        }

        #endregion
        #region TEMPLATE

        /// <summary>
        /// template di una voce con il pallino colorato e il nome
        /// </summary>
        private DataTemplate CreaTemplateColore()
        {
            // The 12x12 frame with corner radius 6 draws a circle.
            return new DataTemplate(() =>
            {
                var stack = new StackLayout { Orientation = StackOrientation.Horizontal };

                var colore = new Frame
                {
                    Margin = new Thickness(10, 0),
                    Padding = new Thickness(0),
                    CornerRadius = 6,
                    HeightRequest = 12,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 12
                };
                // Both bindings resolve against each list item, using its Colore and Name
                // properties.
                colore.SetBinding(VisualElement.BackgroundColorProperty, "Colore");
                stack.Children.Add(colore);

                var nome = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                nome.SetBinding(Label.TextProperty, "Name");
                stack.Children.Add(nome);

                return stack;
            });
        }

        #endregion
    }
}
