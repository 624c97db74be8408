/*
 * Opens a local file in whatever app the user picks from an Android chooser. The MIME type comes
 * from the file extension. The app's FileProvider supplies the file's URI, and the read-permission
 * grant flag is added for it. Only if that gives null is a plain file URI tried, and only on
 * releases older than Lollipop. The chooser starts from the current activity, and the returned
 * task is already complete.
 */
using Android.Content;
using Android.OS;
using AuditManager.Interfaces;
using Java.IO;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(AuditManager.Droid.Helpers.DocumentViewerAndroid))]

namespace AuditManager.Droid.Helpers
{
    public class DocumentViewerAndroid : IDocumentViewer
    {
        public Task ShowDocumentFile(string filepath)
        {
            string extension = System.IO.Path.GetExtension(filepath);
            string mimeType = null;
            if (!string.IsNullOrWhiteSpace(extension))
            {
                // Example: for "report.pdf", GetExtension gives ".pdf" and trimming leaves "pdf"
                // for the MIME lookup; with no extension, mimeType stays null.
                extension = extension.Trim(new char[] { '.', ' ' });
                mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            }

            Java.IO.File file = new Java.IO.File(filepath);
            var uri = GetURI_FileProvider(file);

            var intent = new Intent(Intent.ActionView);
            if (uri != null) intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            else uri = GetUriSimple(file);

            intent.SetDataAndType(uri, mimeType);
            // NewTask lets the viewer start outside the calling activity's task, and NewDocument
            // opens it as its own entry in recents.
            intent.AddFlags(ActivityFlags.NewDocument | ActivityFlags.NewTask);
            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(intent, "Open File"));
            }
            catch (Exception e)
            {
                throw e;
            }
            return Task.CompletedTask;
        }

        private Android.Net.Uri GetURI_FileProvider(Java.IO.File file)
        {
            Android.Net.Uri uri = null;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop || uri == null)
            {
                try
                {
                    var builder = new StrictMode.VmPolicy.Builder().PenaltyDeathOnFileUriExposure();
                    StrictMode.SetVmPolicy(builder.Build());

                    Context ctx = CrossCurrentActivity.Current.Activity.ApplicationContext;

                    // The authority is the package name plus ".fileprovider", so it has to match a
                    // provider the app declares under that name; any exception here leaves uri
                    // null.
                    uri = Android.Support.V4.Content.FileProvider.GetUriForFile(ctx, ctx.PackageName + ".fileprovider", file);
                }
                catch (Exception e)
                {
                }
            }
            return uri;
        }

        private static Android.Net.Uri GetUriSimple(Java.IO.File file)
        {
            Android.Net.Uri uri = null;
            // https://developer.android.com/training/basics/intents/sending-files-to-other-apps
            // :: Note: In version 6.0 (API level 23) and lower, a file: URI works as long as the receiving activity is on the same device as your app. 
            // However, in Android 7.0 (API level 24) and higher, the file: URI exposure is no longer allowed.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                try
                {
                    uri = Android.Net.Uri.FromFile(file);
                }
                catch (Exception e)
                {
                }
            }
            return uri;
        }

    }
}
