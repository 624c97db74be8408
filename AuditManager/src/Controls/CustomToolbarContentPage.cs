/*
 * Content page that carries the values a platform renderer needs to draw a secondary toolbar menu
 * (colours, row height, shadow, width) and an optional action that replaces the toolbar's back
 * arrow (the Android head runs it on Home).
 */
using AuditManager.Interfaces;
using System;
using Xamarin.Forms;

namespace AuditManager.Controls
{
    /// <summary>
    /// ContentPage con toolbar personalizzabile
    /// </summary>
    public class CustomToolbarContentPage : ContentPage, IAddToolbarItem
    {
        public virtual event EventHandler ToolbarItemAdded;

        /// <summary>
        /// Azione eseguita al posto del tasto indietro della toolbar; null = navigazione standard
        /// </summary>
        public Action CustomBackButtonAction { get; set; }

        public virtual Color CellBackgroundColor => Color.White;
        public virtual Color CellTextColor => Color.Black;
        public virtual Color MenuBackgroundColor => Color.White;
        public virtual Color ShadowColor => Color.Black;
        public virtual float RowHeight => 56;
        public virtual float ShadowOpacity => 0.3f;
        public virtual float ShadowRadius => 5;
        public virtual float ShadowOffsetDimension => 5;
        public virtual float TableWidth => 250;
    }
}
