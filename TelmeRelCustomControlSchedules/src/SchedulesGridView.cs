using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TelmeRel.CustomControl.Schedules.Library;
using TelmeRel.CustomControl.Schedules.Library.Logic;

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// The scrolling list of days
    /// </summary>
    public class SchedulesGridView : UserControl
    {
        public ScrollViewer ScheduleScroll;
        public StackPanel Scheduleslstbx;

        public event EventHandler evtScrollChanged;

        public SchedulesGridView()
        {
            try
            {
                Scheduleslstbx = new StackPanel();
                Scheduleslstbx.Orientation = Orientation.Vertical;
                ScheduleScroll = new ScrollViewer();
                ScheduleScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                ScheduleScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                ScheduleScroll.ScrollChanged += (sender, e) => { if (e.VerticalChange != 0) evtScrollChanged?.Invoke(this, e); };
                ScheduleScroll.Content = Scheduleslstbx;
                this.Content = ScheduleScroll;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void SetHeight(double dbHeight)
        {
            try
            {
                if (dbHeight > 0)
                {
                    ScheduleScroll.Height = dbHeight;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void UnselectAllSchedules(List<ScheduleDetails> lstSelectedSchedule)
        {
            try
            {
                foreach (ScheduleDetails obScheduleDt in lstSelectedSchedule)
                {
                    obScheduleDt.SelectScheduleChk.IsChecked = false;
                }
                lstSelectedSchedule.Clear();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To take the activity out of its day and redraw that day
        /// </summary>
        public void DeleteScheduleDetailsObj(Activity obActivity, SchedulesLogic obSchedulesLogic)
        {
            try
            {
                schedule obDay = obSchedulesLogic.lstSchedules.Find(obSchedule => obSchedule.strDate == obActivity.date);
                if (obDay != null)
                {
                    obDay.lstDateActivity.RemoveAll(obItem => IsSame(obItem, obActivity));
                }
                RedrawDay(obActivity.date);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To put the activity in place of its copy in its day and redraw that day
        /// </summary>
        public void EditScheduleDetailsObj(Activity obActivity)
        {
            try
            {
                ScheduleDetails obScheduleDt = FindDay(obActivity.date);
                if (obScheduleDt != null)
                {
                    schedule obDay = (schedule)obScheduleDt.Tag;
                    int intIndex = obDay.lstDateActivity.FindIndex(obItem => IsSame(obItem, obActivity));
                    if (intIndex >= 0)
                    {
                        obDay.lstDateActivity[intIndex] = obActivity;
                    }
                    obScheduleDt.UpdateData(obDay);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private static bool IsSame(Activity obItem, Activity obActivity)
        {
            return obItem == obActivity || (obActivity.strId.Length > 0 && obItem.strId == obActivity.strId);
        }

        private void RedrawDay(string strDate)
        {
            ScheduleDetails obScheduleDt = FindDay(strDate);
            if (obScheduleDt != null)
            {
                obScheduleDt.UpdateData((schedule)obScheduleDt.Tag);
            }
        }

        private ScheduleDetails FindDay(string strDate)
        {
            foreach (ScheduleDetails obScheduleDt in Scheduleslstbx.Children)
            {
                if (obScheduleDt.Tag is schedule obSchedule && obSchedule.strDate == strDate)
                {
                    return obScheduleDt;
                }
            }
            return null;
        }
    }
}
