namespace Syncfusion.XForms.RichTextEditor
{
    using Xamarin.Forms;
    /// <summary>
    /// Class ToolbarSettings.
    /// </summary>
    public class ToolbarSettings : BindableObject
    {
       /// <summary>
       /// Identifies the <see cref="ToolbarBackgroundColor" /> dependency property.
       /// </summary>
       /// <value>The identifier for the <see cref="ToolbarBackgroundColor" /> dependency property.</value>
        public static readonly BindableProperty ToolbarBackgroundColorProperty =
           BindableProperty.Create("ToolbarBackgroundColor", typeof(Color), typeof(ToolbarSettings), Color.FromHex("#FAFAFA"), BindingMode.TwoWay, propertyChanged: OnToolbarBackgroundColorChanged);

        /// <summary>
        /// Identifies the <see cref="BackgroundColor" /> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="BackgroundColor" /> dependency property.</value>
        public static readonly BindableProperty BackgroundColorProperty =
           BindableProperty.Create("BackgroundColor", typeof(Color), typeof(ToolbarSettings), Color.FromHex("#FAFAFA"), BindingMode.TwoWay, propertyChanged: OnBackgroundColorChanged);

        /// <summary>
        /// Identifies the <see cref="TextColor" /> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="TextColor" /> dependency property.</value>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("TextColor", typeof(Color), typeof(ToolbarSettings), Color.FromHex("#DE333333"), BindingMode.TwoWay, propertyChanged: OnTextColorChanged);

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        internal SfRichTextEditor Parent { get; set; }
        
        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the toolbar background.
        /// </summary>
        /// <value>The color of the toolbar background.</value>
        public Color ToolbarBackgroundColor
        {
            get { return (Color)GetValue(ToolbarBackgroundColorProperty); }
            set { SetValue(ToolbarBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Called when [toolbar background color changed].
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void OnToolbarBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast is not null-checked, so the handler assumes it is only registered on
            // ToolbarSettings properties.
            var settings = bindable as Syncfusion.XForms.RichTextEditor.ToolbarSettings;
            // Before the settings are attached to an editor, or before its toolbar exists, a
            // change only stores the value; nothing is restyled until then.
            if (settings.Parent != null && settings.Parent.Toolbar != null)
            {
                settings.Parent.Toolbar.BackgroundColor = (Color)newValue;
                // The sub toolbar gets the same colour as the main toolbar, so the two strips
                // always match after a change.
                settings.Parent.GetToolbarContainer().SubToolbar.BackgroundColor = (Color)newValue;
            }
        }

        /// <summary>
        /// Called when [background color changed].
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void OnBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var settings = bindable as Syncfusion.XForms.RichTextEditor.ToolbarSettings;
            // BackgroundColor restyles each toolbar button, while ToolbarBackgroundColor restyles
            // the toolbar strips; the two properties do not affect each other.
            if (settings.Parent != null && settings.Parent.Toolbar != null)
            {
                // Only items present in ToolbarItems at the time of the change are recoloured.
                foreach (var item in settings.Parent.Toolbar.ToolbarItems)
                {
                    // Buttons already holding the new colour are skipped, so no redundant property
                    // change is raised on them.
                    if (item.Button.BackgroundColor != (Color)newValue)
                    {
                        item.Button.BackgroundColor = (Color)newValue;
                    }
                }
            }
        }

        /// <summary>
        /// Called when [text color changed].
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var settings = bindable as Syncfusion.XForms.RichTextEditor.ToolbarSettings;
            if (settings.Parent != null && settings.Parent.Toolbar != null)
            {
                foreach (var item in settings.Parent.Toolbar.ToolbarItems)
                {
                    // Only buttons whose text colour differs are updated, so buttons already
                    // showing the new colour raise no change.
                    if (item.Button.TextColor != (Color)newValue)
                    {
                        item.Button.TextColor = (Color)newValue;
                    }
                }
            }
        }
    }
}
