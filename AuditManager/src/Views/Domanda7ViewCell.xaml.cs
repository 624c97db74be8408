/*
 * Shows a Syncfusion combo box whose selected item follows a bindable property, and reports the
 * user's choices back to the bound question. Each time the property changes, the new value is
 * pushed into the combo box and a static selection handler is attached. When the selection
 * changes, that handler collects the chosen ValoriComboboxDomanda items. It pairs them with the
 * answer's IdRispostaGuid and runs the binding context's CambioSelezioneMultiplaCommand. Focusing
 * the combo box widens its dropdown to nearly the page width.
 */
using System;
using System.Collections.Generic;
using AuditManager.Data;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class Domanda7ViewCell : StackLayout
    {
        #region Bindable Properties

        public static readonly BindableProperty SelectedItemSourceProperty = BindableProperty.Create(nameof(SelectedItemSource), typeof(object), typeof(Domanda7ViewCell), null, BindingMode.Default, null, SelectedItemSourcePropertyChanged);

        /// <summary>
        /// Get sets the SelectedItemSource.
        /// </summary>
        public object SelectedItemSource
        {
            get { return (object)GetValue(SelectedItemSourceProperty); }
            set { SetValue(SelectedItemSourceProperty, value); }
        }

        private static void SelectedItemSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
                Domanda7ViewCell cb = bindable as Domanda7ViewCell;
                cb.comboBox.SelectedItem = newValue;
                // The callback runs on every property change, so unsubscribing before subscribing
                // keeps the handler attached exactly once.
                cb.comboBox.SelectionChanged -= ComboBox_SelectionChanged;
                cb.comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }
        #endregion
        public Domanda7ViewCell()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Static, so it finds the question through the sender's BindingContext and expects a
        /// ViewAuditDomandeRisposte there.
        /// </summary>
        private static void ComboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            var valoreSelezionato = new List<ValoriComboboxDomanda>();
            ViewAuditDomandeRisposte domanda = (sender as View).BindingContext as ViewAuditDomandeRisposte;

            // A null value or an empty list adds nothing, yet the command below still runs with an
            // empty list, so clearing the selection is reported too.
            if (e.Value != null)
            {
                if ( (e.Value.GetType() == typeof(ValoriComboboxDomanda) && (ValoriComboboxDomanda)e.Value != null ) || (e.Value is System.Collections.IList && ((System.Collections.IList)e.Value).Count>0 ))
                {
                    if (e.Value is ValoriComboboxDomanda)
                    {
                        valoreSelezionato.Add((ValoriComboboxDomanda)e.Value);
                    }
                    else if (Device.RuntimePlatform == "UWP")
                    {
                        // The code expects a multiple selection as an ObservableCollection<object>
                        // on UWP and as a List<object> on other platforms.
                        foreach (var item in (e.Value as System.Collections.ObjectModel.ObservableCollection<object>))
                        {
                            valoreSelezionato.Add((ValoriComboboxDomanda)item);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < (e.Value as List<object>).Count; i++)
                        {
                            object item = (e.Value as List<object>)[i];

                            valoreSelezionato.Add((ValoriComboboxDomanda)item);
                        }
                    }
                }
            }

            // The answer's id travels with the items so the command knows which answer to update.
            var valoriComboboxDomandaParametro = new ValoriComboboxDomandaParametro() {
                IdRispostaGuid = domanda.IdRispostaGuid,
                ValoriComboboxDomanda = valoreSelezionato
            };

            domanda.CambioSelezioneMultiplaCommand.Execute(valoriComboboxDomandaParametro);
        }

        /// <summary>
        /// Metodo necessario per allargare il dropdown in modo da poter leggere meglio e selezionare multiple
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_Focused(object sender, FocusEventArgs e)
        {
            // With a page width of 400, the dropdown becomes 350 wide.
            comboBox.DropDownWidth = (int)Application.Current.MainPage.Width - 50;
        }
    }
}
