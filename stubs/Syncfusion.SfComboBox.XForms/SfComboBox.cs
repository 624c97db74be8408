// Stand-in for Syncfusion SfComboBox (Syncfusion.SfComboBox.XForms): a drop-down picker whose
// SelectedItem, SelectedValue and SelectedIndex follow one another and raise SelectionChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Delimiter
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
    }

    public class TokenSettings : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(TokenSettings), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TokenSettings), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TokenSettings), 14d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(TokenSettings), -1d);

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
    }

    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty = Create(nameof(DataSource), typeof(IEnumerable), null);
        public static readonly BindableProperty DisplayMemberPathProperty = Create(nameof(DisplayMemberPath), typeof(string), null);
        public static readonly BindableProperty SelectedValuePathProperty = Create(nameof(SelectedValuePath), typeof(string), null);
        public static readonly BindableProperty SelectedItemProperty = Create(nameof(SelectedItem), typeof(object), null, (b, o, n) => ((SfComboBox)b).OnSelectedItemChanged(n), BindingMode.TwoWay);
        public static readonly BindableProperty SelectedValueProperty = Create(nameof(SelectedValue), typeof(object), null, (b, o, n) => ((SfComboBox)b).OnSelectedValueChanged(n), BindingMode.TwoWay);
        public static readonly BindableProperty SelectedIndexProperty = Create(nameof(SelectedIndex), typeof(int), -1, (b, o, n) => ((SfComboBox)b).OnSelectedIndexChanged((int)n), BindingMode.TwoWay);
        /// <summary>
        /// Written here only from a selected item's display member: typing into it neither filters
        /// the drop-down nor selects an item, as typing does in Syncfusion's editable combo box.
        /// </summary>
        public static readonly BindableProperty TextProperty = Create(nameof(Text), typeof(string), null);
        public static readonly BindableProperty WatermarkProperty = Create(nameof(Watermark), typeof(string), null);
        public static readonly BindableProperty WatermarkColorProperty = Create(nameof(WatermarkColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IgnoreDiacriticProperty = Create(nameof(IgnoreDiacritic), typeof(bool), true);
        public static readonly BindableProperty IsSelectedItemsVisibleInDropDownProperty = Create(nameof(IsSelectedItemsVisibleInDropDown), typeof(bool), true);
        public static readonly BindableProperty MultiSelectModeProperty = Create(nameof(MultiSelectMode), typeof(MultiSelectMode), MultiSelectMode.None);
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty TokenSettingsProperty = Create(nameof(TokenSettings), typeof(TokenSettings), null);
        public static readonly BindableProperty SelectedDropDownItemColorProperty = Create(nameof(SelectedDropDownItemColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsDropDownOpenProperty = Create(nameof(IsDropDownOpen), typeof(bool), false, (b, o, n) => ((SfComboBox)b).OnDropDownChanged((bool)n));

        private bool syncing;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler DropDownOpen;

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public string SelectedValuePath { get => (string)GetValue(SelectedValuePathProperty); set => SetValue(SelectedValuePathProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
        public Color WatermarkColor { get => (Color)GetValue(WatermarkColorProperty); set => SetValue(WatermarkColorProperty, value); }
        public bool IgnoreDiacritic { get => (bool)GetValue(IgnoreDiacriticProperty); set => SetValue(IgnoreDiacriticProperty, value); }
        public bool IsSelectedItemsVisibleInDropDown { get => (bool)GetValue(IsSelectedItemsVisibleInDropDownProperty); set => SetValue(IsSelectedItemsVisibleInDropDownProperty, value); }
        public MultiSelectMode MultiSelectMode { get => (MultiSelectMode)GetValue(MultiSelectModeProperty); set => SetValue(MultiSelectModeProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public TokenSettings TokenSettings { get => (TokenSettings)GetValue(TokenSettingsProperty); set => SetValue(TokenSettingsProperty, value); }
        public Color SelectedDropDownItemColor { get => (Color)GetValue(SelectedDropDownItemColorProperty); set => SetValue(SelectedDropDownItemColorProperty, value); }
        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }

        // Looks, set from code only.
        public List<string> ComboBoxSource { get; set; }
        public double DropDownWidth { get; set; }
        public double DropDownCornerRadius { get; set; }
        public Color DropDownBackgroundColor { get; set; }
        public bool ShowBorder { get; set; } = true;
        public Color TextColor { get; set; }
        public double TextSize { get; set; }
        public string FontFamily { get; set; }

        private static BindableProperty Create(string name, Type type, object value, BindableProperty.BindingPropertyChangedDelegate changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfComboBox), value, mode, propertyChanged: changed);
        }

        private List<object> Items()
        {
            // With neither DataSource nor ComboBoxSource set, the list is empty, so any
            // SelectedIndex of 0 or more is ignored and a SelectedValue other than null finds no
            // item.
            return (DataSource ?? ComboBoxSource ?? (IEnumerable)new object[0]).Cast<object>().ToList();
        }

        private static object Member(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }
            // Only a single public property directly on the item is read; a path naming no such
            // property yields null, so the selected value or display text becomes null.
            return item.GetType().GetProperty(path)?.GetValue(item);
        }

        private void OnSelectedItemChanged(object item)
        {
            if (!syncing)
            {
                syncing = true;
                SelectedValue = Member(item, SelectedValuePath);
                SelectedIndex = item == null ? -1 : Items().IndexOf(item);
                // Multi-select items are lists, and this stub leaves Text as it was for them
                // rather than joining their display members with a delimiter as Syncfusion's
                // Delimiter mode shows.
                if (item != null && !(item is IList))
                {
                    Text = Member(item, DisplayMemberPath)?.ToString();
                }
                syncing = false;
            }
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Value = item });
        }

        private void OnSelectedValueChanged(object value)
        {
            if (!syncing)
            {
                object item = Items().FirstOrDefault(i => Equals(Member(i, SelectedValuePath), value));
                if (item != null || value == null)
                {
                    SelectedItem = item;
                }
            }
        }

        private void OnSelectedIndexChanged(int index)
        {
            List<object> items = Items();
            if (!syncing && index < items.Count)
            {
                SelectedItem = index < 0 ? null : items[index];
            }
        }

        /// <summary>
        /// This stub only raises DropDownOpen when IsDropDownOpen turns true; no list appears,
        /// whereas Syncfusion's SfComboBox opens its drop-down on screen.
        /// </summary>
        private void OnDropDownChanged(bool open)
        {
            if (open)
            {
                DropDownOpen?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
