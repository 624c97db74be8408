/*
 * Gives AuditDetailPage a bindable IsCollapsed flag, false by default, that XAML bindings,
 * triggers and styles can read or set through the bindable-property system.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfImageEditor.XForms;

using Plugin.FilePicker;

using FFImageLoading.Transformations;

using AuditManager.Models;
using AuditManager.Extensions;
using AuditManager.Services;
using AuditManager.Controls;

using Xamarin.Essentials;
using Syncfusion.SfChart.XForms;
using System.IO;

namespace AuditManager.Views
{
    public partial class AuditDetailPage : BasePage
    {
        #region Property
        /// <summary>
        /// OneWay is only the default mode for bindings that do not set their own.
        /// </summary>
        public static readonly BindableProperty IsCollapsedProperty =
                                BindableProperty.Create("IsCollapsed", typeof(bool), typeof(AuditDetailPage), false, BindingMode.OneWay);
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }
        #endregion
    }
}
