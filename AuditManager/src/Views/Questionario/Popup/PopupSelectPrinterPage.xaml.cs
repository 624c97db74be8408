/*
 * Lets the user pick a Bluetooth device reported by the platform service and sends it a print job
 * carrying the guid given to the constructor. The constructor stores the guid, builds the XAML
 * controls, then resolves the service and fills the combo box, since BindDeviceList needs both.
 * The print button sends the job and closes the popup; the reset button only closes it.
 */
using AuditManager.Interfaces;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views.Questionario.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelectPrinterPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private readonly IBlueToothService _blueToothService;
        private IList<string> _deviceList;
        public IList<string> DeviceList
        {
            get
            {
                // Created lazily so Clear and Add in BindDeviceList never meet null before any
                // setter call.
                if (_deviceList == null)
                {
                    _deviceList = new ObservableCollection<string>();
                }

                return _deviceList;
            }
            set
            {
                // Notifies only when a different list instance is assigned; filling the existing
                // list never passes through here.
                if (_deviceList != value)
                {
                    _deviceList = value;
                    OnPropertyChanged(nameof(DeviceList));
                }
            }
        }


        public string GuidToPrint { get; set; }
        public PopupSelectPrinterPage(string guid)
        {
            GuidToPrint = guid;
            InitializeComponent();
            _blueToothService = DependencyService.Get<IBlueToothService>();
            BindDeviceList();
        }

        private void BindDeviceList()
        {
            // Replaces any earlier entries with the service's device names, then binds the list to
            // the combo box; a known device name is preselected when present.
            IList<string> typeListFilter = _blueToothService.GetDeviceList();
            DeviceList.Clear();
            foreach (string t in typeListFilter)
            {
                DeviceList.Add(t);
            }

            comboBluetooth.DataSource = DeviceList;

            if (DeviceList.Contains("MHT-P80F"))
            {
                comboBluetooth.SelectedValue = "MHT-P80F";
                comboBluetooth.SelectedItem = "MHT-P80F";
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // With nothing selected the click does nothing and the popup stays open.
            if (comboBluetooth.SelectedValue == null)
            {
                return;
            }

            string printer = comboBluetooth.SelectedValue.ToString();

            string dateOut = Guid.NewGuid().ToString();

            // GuidToPrint is placed inside the QR block, followed by a fixed text line.
            string textToprint = "! 0 200 210 230 1\r\n"
            + "B QR 300 25 M 2 U 10\r\n"
            + "MA," + GuidToPrint
            + "\r\n"
            + "ENDQR\r\n"
            + "T 2 0 190 180" + " Non conformita' rilevata\r\n"
            + "FORM\r\n"
            + "PRINT\r\n";

            await _blueToothService.Print(printer, textToprint);


            // Runs only after Print completes, so an exception from Print leaves the popup open.
            await PopupNavigation.Instance.PopAsync(true);
            return;
        }

        private async void ResetButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

    }
}
