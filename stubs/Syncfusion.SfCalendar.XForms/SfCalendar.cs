// Stand-in for Syncfusion SfCalendar (Syncfusion.SfCalendar.XForms): keeps the selection of its
// SelectionMode (SelectedDate, SelectedDates or SelectedRange). Nothing is drawn: TapDate plays a
// user's tap on a day, which selects as the mode says and raises SelectionChanged; selection set
// from code raises nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode
    {
        SingleSelection,
        MultiSelection,
        RangeSelection
    }

    /// <summary>
    /// This stub has only the month view; Syncfusion's ViewMode also offers a year view.
    /// </summary>
    public enum ViewMode
    {
        MonthView
    }

    public class SelectionRange
    {
        public SelectionRange(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// This stub does nothing with the manager; Syncfusion takes the calendar's localized texts
    /// from the ResourceManager set here.
    /// </summary>
    public static class CalendarResourceManager
    {
        public static ResourceManager Manager { get; set; }
    }

    public class SfCalendar : View
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfCalendar), SelectionMode.SingleSelection);
        public static readonly BindableProperty ViewModeProperty = BindableProperty.Create(nameof(ViewMode), typeof(ViewMode), typeof(SfCalendar), ViewMode.MonthView);
        public static readonly BindableProperty LocaleProperty = BindableProperty.Create(nameof(Locale), typeof(CultureInfo), typeof(SfCalendar), null);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedRangeProperty = BindableProperty.Create(nameof(SelectedRange), typeof(object), typeof(SfCalendar), null, BindingMode.TwoWay);

        // The handler in the app takes Xamarin.Forms' args, whose constructor is not public.
        static readonly ConstructorInfo ArgsConstructor = typeof(SelectionChangedEventArgs).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(object), typeof(object) }, null);

        DateTime? rangeStart;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public ViewMode ViewMode { get => (ViewMode)GetValue(ViewModeProperty); set => SetValue(ViewModeProperty, value); }
        public CultureInfo Locale { get => (CultureInfo)GetValue(LocaleProperty); set => SetValue(LocaleProperty, value); }
        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public object SelectedRange { get => GetValue(SelectedRangeProperty); set => SetValue(SelectedRangeProperty, value); }

        public ObservableCollection<DateTime> SelectedDates { get; } = new ObservableCollection<DateTime>();

        // Plays a tap on a day. In RangeSelection the first tap starts a range on that day and the
        // next one closes it, whichever of the two days comes first.
        public void TapDate(DateTime date)
        {
            date = date.Date;
            object previous;
            object current;
            switch (SelectionMode)
            {
                case SelectionMode.RangeSelection:
                    previous = SelectedRange;
                    SelectedRange = rangeStart == null ? new SelectionRange(date, date)
                        : new SelectionRange(date < rangeStart.Value ? date : rangeStart.Value, date < rangeStart.Value ? rangeStart.Value : date);
                    rangeStart = rangeStart == null ? date : (DateTime?)null;
                    current = SelectedRange;
                    break;
                case SelectionMode.MultiSelection:
                    previous = new List<DateTime>(SelectedDates);
                    if (!SelectedDates.Remove(date))
                    {
                        SelectedDates.Add(date);
                    }
                    current = SelectedDates;
                    break;
                default:
                    previous = SelectedDate;
                    SelectedDate = date;
                    current = date;
                    break;
            }
            SelectionChanged?.Invoke(this, (SelectionChangedEventArgs)ArgsConstructor.Invoke(new[] { previous, current }));
        }
    }
}
