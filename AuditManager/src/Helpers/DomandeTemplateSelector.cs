/*
 * Picks the row template for each audit question from its IdTipoDomanda. Types 1 to 11 each map to
 * their own ViewCell, and any other value, including 0, falls back to the type-1 cell. Type 7 also
 * carries the item's selected values into the cell through the template.
 */
using AuditManager.Data;
using AuditManager.Models.Tables;
using AuditManager.Views;
using Xamarin.Forms;

namespace AuditManager.Helpers
{
    public class DomandeTemplateSelector : DataTemplateSelector
    {
        public DomandeTemplateSelector()
        {
           
        }
       

        /// <summary>
        /// The cast expects every item in the bound list to be a ViewAuditDomandeRisposte; any
        /// other item type throws InvalidCastException. A new DataTemplate is built on each call.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (((ViewAuditDomandeRisposte)item).IdTipoDomanda)
            {
                case 1:
                    return new DataTemplate(typeof(Domanda1ViewCell));
                case 2:
                    return new DataTemplate(typeof(Domanda2ViewCell));
                case 3:
                    return new DataTemplate(typeof(Domanda3ViewCell));
                case 4:
                    return new DataTemplate(typeof(Domanda4ViewCell));
                case 5:
                    return new DataTemplate(typeof(Domanda5ViewCell));
                case 6:
                    return new DataTemplate(typeof(Domanda6ViewCell));
                case 7:
                    // DataTemplate.SetValue stores SelectedListValore7 on the template, and the
                    // template applies it to the Domanda7ViewCell it creates. This is how that
                    // cell gets the item's current selections.
                    var dataTemplateD7 = new DataTemplate(typeof(Domanda7ViewCell));
                    dataTemplateD7.SetValue(Domanda7ViewCell.SelectedItemSourceProperty, ((ViewAuditDomandeRisposte)item).SelectedListValore7);
                    return dataTemplateD7;
                case 8:
                    return new DataTemplate(typeof(Domanda8ViewCell));
                case 9:
                    return new DataTemplate(typeof(Domanda9ViewCell));
                case 10:
                    return new DataTemplate(typeof(Domanda10ViewCell));
                case 11:
                    return new DataTemplate(typeof(Domanda11ViewCell));
                default:
                    return new DataTemplate(typeof(Domanda1ViewCell));
            }
        }
    }
}
