/*
 * SfListView subclass that, on construction, fetches the list's VisualContainer through the
 * Syncfusion helper and subscribes to that container's PropertyChanged event.
 */
using System;

using Xamarin.Forms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.ListView.XForms;
using System.ComponentModel;

namespace AuditManager.Controls
{
    /// <summary>
    /// Cotrollo personalizzato SfListView
    /// </summary>
    public class ExtendedListView : SfListView
    {
        VisualContainer container;

        public ExtendedListView()
        {
            // Any exception from getting the container or subscribing is rethrown, so construction
            // fails.
            try
            {
                this.container = this.GetVisualContainer();
                this.container.PropertyChanged += Container_PropertyChanged;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        void Container_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

    }
}
