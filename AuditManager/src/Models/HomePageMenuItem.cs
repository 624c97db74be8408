/*
 * A home page menu entry whose target page type is AuditListPage when it is built; callers may
 * reassign it afterwards.
 */
using System;

namespace AuditManager.Models
{
    public class HomePageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public Type TargetType { get; set; }
        public Xamarin.Forms.Color TextColor { get; set; }

        public HomePageMenuItem()
        {
            TargetType = typeof(AuditManager.Views.AuditListPage);
        }
    }
}
