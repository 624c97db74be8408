/*
 * Android file and image helpers exposed to shared code through the Xamarin.Forms dependency
 * service. One builds paths under the folder that SpecialFolder.Personal maps to. The other
 * decodes image bytes, scales the image to the given size and re-encodes it as JPEG.
 */
using AuditManager.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(AuditManager.Droid.Helpers.FileHelper))]

namespace AuditManager.Droid.Helpers
{
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// Gives a path under the app's private storage.
        /// </summary>
        public string GetDatabaseFilePath(string filename)
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return Path.Combine(path, filename);
        }

        public async Task<byte[]> ResizeImage(byte[] imageData, float width, float height)
        {
            // Load the bitmap. 
            Android.Graphics.Bitmap originalImage = Android.Graphics.BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            var maxWidth = 0;
            var maxHeight = 0;

            // For portrait or square images the two sizes are swapped: with width 800 and height
            // 600, a landscape photo becomes 800x600 and a portrait one 600x800. The aspect ratio
            // is not otherwise kept.
            if (originalImage.Width > originalImage.Height)
            {
                maxWidth = (int)width;
                maxHeight = (int)height;
            }
            else
            {
                maxWidth = (int)height;
                maxHeight = (int)width;
            }

            // Create a resized version of the bitmap. 
            Android.Graphics.Bitmap resizedImage = Android.Graphics.Bitmap.CreateScaledBitmap(originalImage,
            maxWidth, maxHeight, false);

            // Finally save the resized version to a stream. 
            using (MemoryStream ms = new MemoryStream())
            {
                // Quality 100 is the highest JPEG setting; both bitmaps are recycled only after
                // compression has finished reading the scaled one.
                resizedImage.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, ms);
                resizedImage.Recycle();
                originalImage.Recycle();
                resizedImage.Dispose();
                originalImage.Dispose();
                return ms.ToArray();
            }
        }
    }
}
