/*
 * Shows a three-column day, month and year picker on SfPicker and keeps the day column valid for
 * the chosen month and year. The constructor fills the Day, Month and Year collections, stacks
 * them into Date as the ItemsSource and hooks SelectionChanged. Each change goes through
 * UpdateDays, which, on the UI thread, rebuilds the day column when month or year differ from the
 * old selection and moves the chosen day to the last valid one if it no longer exists.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AuditManager.Resx;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;

namespace AuditManager.Controls
{
    public class CustomDatePicker: SfPicker
    {
        #region --- Internal properties ---
        /// <summary>
        /// Maps the first three letters (or all, if fewer) of each current-culture month name to the full name; filled
        /// once in PopulateDateCollection.
        /// </summary>
        internal Dictionary<string, string> Months
        {
            get;
            set;
        }

        /// <summary>
        /// Picker columns in the order day, month, year; each item is itself a collection of option
        /// strings, and UpdateDays swaps the day entry at index 0.
        /// </summary>
        public ObservableCollection<object> Date
        {
            get;
            set;
        }

        internal ObservableCollection<object> Day
        {
            get;
            set;
        }

        internal ObservableCollection<object> Month
        {
            get;
            set;
        }

        internal ObservableCollection<object> Year
        {
            get;
            set;
        }
        #endregion

        #region --- Constructor ---
        public CustomDatePicker()
        {
            Months = new Dictionary<string, string>();
            Date = new ObservableCollection<object>();
            Day = new ObservableCollection<object>();
            Month = new ObservableCollection<object>();
            Year = new ObservableCollection<object>();

            this.PopulateDateCollection();

            // Column titles from localized resources, in the same order as the Date columns.
            Headers = new ObservableCollection<string>
            {
                AppResources.StringGiorno,
                AppResources.StringMese,
                AppResources.StringAnno
            };

            this.ItemsSource = Date;
            this.ColumnHeaderText = Headers;
            this.SelectionChanged += CustomDatePicker_SelectionChanged;
            this.ShowFooter = true;
            this.ShowHeader = true;
            this.ShowColumnHeader = true;
        }

        public ObservableCollection<string> Headers { get; set; }

        #endregion

        #region --- Private helpers ---
        void PopulateDateCollection()
        {
            // Month options are the first three letters (or all, if fewer) of the full current-culture month name,
            // e.g. "January" gives "Jan"; the guard keeps Months.Add from throwing if two names
            // share those letters, while the Month column still gets both.
            for (int monthCount = 1; monthCount < 13; monthCount++)
            {
                if (!this.Months.ContainsKey(MonthKey(monthCount)))
                {
                    this.Months.Add(MonthKey(monthCount), CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthCount));
                }
                this.Month.Add(MonthKey(monthCount));
            }

            // The bound is exclusive, so years run from 1990 to 2049.
            for (int index = 1990; index < 2050; index++)
            {
                Year.Add(index.ToString());
            }
            
            // Initial days match the current month of the current year, zero-padded to two
            // characters, e.g. "01" to "30" in a 30-day month.
            for (int count = 1; count <= DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month); count++)
            {
                if (count < 10)
                {
                    Day.Add("0" + count.ToString());
                }
                else
                {
                    Day.Add(count.ToString());
                }
            }

            Date.Add(Day);
            Date.Add(Month);
            Date.Add(Year);
        }

        internal static string MonthKey(int month)
        {
            string name = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
            return name.Length > 3 ? name.Substring(0, 3) : name;
        }

        /// <summary>
        /// The month number of a month key, the first month that has it.
        /// </summary>
        internal static int MonthOf(object key)
        {
            return Enumerable.Range(1, 12).First(m => MonthKey(m) == key.ToString());
        }

        /// <summary>
        /// The date of a day, month key and year selection.
        /// </summary>
        internal static DateTime ToDate(object day, object month, object year)
        {
            return new DateTime(int.Parse(year.ToString()), MonthOf(month), int.Parse(day.ToString()));
        }

        void CustomDatePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateDays(this.Date, e);
        }
        #endregion

        #region --- Public helpers ---
        /// <summary>
        /// The handler passes this picker's own Date; e carries the old and new selections as lists
        /// of day, month and year.
        /// </summary>
        public void UpdateDays(ObservableCollection<object> Date, SelectionChangedEventArgs e)
        {
            // Queued to the main thread, so it runs after the handler returns and edits items and
            // selection on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var isChangedYearOrMonth = false;
                    // Both selections must exist and be non-empty, so the first selection, with no
                    // old value, never rebuilds days.
                    if (e.OldValue != null && e.NewValue != null && (e.OldValue as System.Collections.IList).Count > 0 && (e.NewValue as System.Collections.IList).Count > 0)
                    {
                        if (!Object.Equals((e.OldValue as System.Collections.IList)[1], (e.NewValue as System.Collections.IList)[1]))
                        {
                            isChangedYearOrMonth = true;
                        }
                        if (!Object.Equals((e.OldValue as System.Collections.IList)[2], (e.NewValue as System.Collections.IList)[2]))
                        {
                            isChangedYearOrMonth = true;
                        }
                    }

                    if (isChangedYearOrMonth)
                    {
                        ObservableCollection<object> NewDayList = new ObservableCollection<object>();
                        // The month text is looked up by its key to get its number.
                        int month = MonthOf((e.NewValue as System.Collections.IList)[1]);
                        int year = int.Parse((e.NewValue as System.Collections.IList)[2].ToString());
                        for (int count = 1; count <= DateTime.DaysInMonth(year, month); count++)
                        {
                            if (count < 10)
                            {
                                NewDayList.Add("0" + count.ToString());
                            }
                            else
                            {
                                NewDayList.Add(count.ToString());
                            }
                        }

                        // The new selection is copied so its day can be changed and assigned as a
                        // fresh SelectedItem.
                        ObservableCollection<object> TmpDate = new ObservableCollection<object>();
                        foreach (var dde in e.NewValue as System.Collections.IList)
                        {
                            TmpDate.Add(dde);
                        }

                        if (NewDayList.Count > 0)
                        {
                            // Only the day column is replaced; the month and year columns keep
                            // their objects.
                            Date.RemoveAt(0);
                            Date.Insert(0, NewDayList);
                        }
                        // Example in an English culture: choosing Feb and 2021 with day "31"
                        // builds "01" to "28"; "31" is missing, so the selection becomes "28",
                        // Feb, 2021. If setting SelectedItem raises SelectionChanged again with
                        // the same month and year, no rebuild happens.
                        if ((Date[0] as System.Collections.IList).Contains(TmpDate[0]))
                        {
                            this.SelectedItem = TmpDate;
                        }
                        else
                        {
                            TmpDate[0] = (Date[0] as System.Collections.IList)[(Date[0] as System.Collections.IList).Count - 1];
                            this.SelectedItem = TmpDate;
                        }
                    }
                }
                catch (Exception)
                {
                    // potrebbe avvenire se si imposta la data a una impossibile, al succedere non faccio nulla
                }
            });

        }
        #endregion

    }
}
