/*
 * XAML markup extension that turns a resource name into an image loaded from the resources
 * embedded in the assembly that holds App.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Extensions
{
    // You exclude the 'Extension' suffix when using in Xaml markup

    #region Public Classes

    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        #region Public Properties

        public string Source { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A null Source yields null, which leaves the target image empty. Otherwise Source must be
        /// the full embedded resource name, including its namespace and folder prefix.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            var imageSource = ImageSource.FromResource(Source, typeof(App).GetTypeInfo().Assembly);

            return imageSource;
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
