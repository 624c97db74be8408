/*
 * Renders a collection as stacked child views and rebuilds them whenever a new ItemsSource is
 * assigned. PopulateItems picks a template for each item, either from ItemTemplateSelector or from
 * the fixed ItemTemplate, creates its content and binds the item to the resulting view. A template
 * may yield a View or a ViewCell; for a ViewCell, its inner View is added. After a rebuild, a
 * non-zero ScrollToElement is broadcast through MessagingCenter so a listener can scroll to that
 * index. Only an ItemsSource change triggers a rebuild, so templates and ScrollToElement must
 * already be set when the source is assigned.
 */
using AuditManager.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AuditManager.Controls
{
    public class BindableStackLayout : StackLayout
    {
        #region ItemsSource Property
        /// <summary>
        /// Assigning a new source reference calls PopulateItems. Adding or removing items in an
        /// existing collection does not, because no collection-changed event is subscribed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
                                                                                            nameof(ItemsSource),
                                                                                            typeof(IEnumerable),
                                                                                            typeof(BindableStackLayout),
                                                                                            propertyChanged: (bindable, oldValue, newValue) =>
                                                                                            {
                                                                                                ((BindableStackLayout)bindable).PopulateItems();
                                                                                            });

        /// <summary>
        /// Used only when ItemTemplateSelector is null. Changing it on its own does not rebuild the
        /// children.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
                                                                        BindableProperty.Create(
                                                                                                nameof(ItemTemplate),
                                                                                                typeof(DataTemplate),
                                                                                                typeof(BindableStackLayout),
                                                                                                default(DataTemplate),
                                                                                                BindingMode.OneWay);

        /// <summary>
        /// Index broadcast after each rebuild. The default of 0 suppresses the message.
        /// </summary>
        public static readonly BindableProperty ScrollToElementProperty =
                                                                        BindableProperty.Create(
                                                                                                nameof(ScrollToElement),
                                                                                                typeof(int),
                                                                                                typeof(BindableStackLayout),
                                                                                                0,
                                                                                                BindingMode.OneWay);

        /// <summary>
        /// Takes precedence over ItemTemplate when set. Like ItemTemplate, changing it does not
        /// trigger a rebuild.
        /// </summary>
        public static readonly BindableProperty ItemTemplateSelectorProperty =
                                                                        BindableProperty.Create(
                                                                                                nameof(ItemTemplateSelector),
                                                                                                typeof(DataTemplateSelector),
                                                                                                typeof(BindableStackLayout),
                                                                                                default(DataTemplateSelector),
                                                                                                BindingMode.OneWay);

        public BindableStackLayout()
        {
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public int ScrollToElement
        {
            get { return (int)GetValue(ScrollToElementProperty); }
            set { SetValue(ScrollToElementProperty, value); }
        }

        /// <summary>
        /// Returns early, keeping the existing children, when the source is null or neither a
        /// selector nor a template is set. Otherwise it clears the children and rebuilds them. For
        /// example, three items with a template give four children: the placeholder button plus
        /// three item views.
        /// </summary>
        private void PopulateItems()
        {
            if (((ItemTemplateSelector == null) && (ItemTemplate == null)) || ItemsSource == null)
                return;
            Children.Clear();
            // This invisible button is always child 0, so item views occupy indexes 1 through n
            // rather than 0 through n-1.
            Children.Add(new Button { HeightRequest = 0, WidthRequest = 1 }); //serve a non fare andare in focus l'ultimo elemento se = Entry
            foreach (var item in ItemsSource)
            {
                // The selector is called with a null container. If it returns null for an item,
                // that item is skipped without error.
                var itemTemplate = ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(item, null) : ItemTemplate;
                if (itemTemplate != null)
                {
                    var content = itemTemplate.CreateContent();
                    var view = content as View;
                    var viewCell = content as ViewCell;
                    // Throwing here happens after Clear, so the layout keeps only the children
                    // added before the failing item.
                    if (view == null && viewCell == null)
                        throw new InvalidOperationException("DataTemplate must be either a Cell or a View");
                    var bindingView = view ?? viewCell.View;
                    // Binding each view to its own item lets the template's bindings resolve
                    // against that item.
                    bindingView.BindingContext = item;
                    Children.Add(bindingView);
                }
            }
            if (ScrollToElement != 0)
            {
                // The message key is the enum member's name. A subscriber must use
                // BindableStackLayout as the sender type and int as the argument type to receive
                // it.
                MessagingCenter.Send(this, Messages.SendElementIndex.ToString(), ScrollToElement);
            }
        }
    }
    #endregion
}
