/*
 * Renders the shared CustomScrollView as a native Android ScrollView and links the element's
 * ExportAsImageRequested event to this renderer. OnElementChanged unsubscribes from the previous
 * element and subscribes to the new one, so a reused renderer reacts only to the element it
 * currently shows.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AuditManager.Controls;
using AuditManager.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Bitmap = Android.Graphics.Bitmap;
using ScrollView = Android.Widget.ScrollView;
    
[assembly: ExportRenderer(typeof(CustomScrollView), typeof(CustomScrollViewRenderer))]
namespace AuditManager.Droid.Renderers
{
    public class CustomScrollViewRenderer : ViewRenderer<CustomScrollView, ScrollView>
    {
        /// <summary>
        /// Holds the same instance that SetNativeControl installs as Control.
        /// </summary>
        ScrollView scrollView;

        public CustomScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomScrollView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Unsubscribe
                e.OldElement.ExportAsImageRequested -= OnElementExportAsImageRequested;
            }

            if (e.NewElement != null)
            {

                // The native ScrollView is created only once; later element swaps reuse it.
                if (Control == null)
                {
                    scrollView = new ScrollView(Context);
                    SetNativeControl(scrollView);
                }

                // Subscribe
                e.NewElement.ExportAsImageRequested += OnElementExportAsImageRequested;
            }
        }
        
        void OnElementExportAsImageRequested(object sender, EventArgs e)
        {            

        }
    }
}
