using Acr.UserDialogs;
using AuditManager.Models;
using AuditManager.Models.Attrezzatura;
using AuditManager.Services;
using AuditManager.NativeServices;
using AuditManager.Shared;
using AuditManager.Strutture.Components;
using AuditManager.Strutture.Interfaces;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Views.Convalida;

namespace AuditManager.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ConvalidaPage: BasePage
    {


    }
}
