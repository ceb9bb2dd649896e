using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelmeRel.CustomControl.Schedules.Library;
using TelmeRel.CustomControl.Schedules.Library.Logic;

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// A day of the schedule list (its date, its schedules and a box to add one), or one schedule row of a day (Tag = its Activity)
    /// </summary>
    public class ScheduleDetails : UserControl
    {
        public Border ScheduleBd;
        public Grid MainGrid;
        public Grid DayGrid;
        public TextBlock DateTb;
        public TextBlock DayTb;
        public CheckBox SelectScheduleChk;
        public StackPanel ActivityStack;
        public TextBox AddActivityTxt;

        public event EventHandler evtView;
        public event EventHandler evtSubmit;
        public event EventHandler evtSelection;

        private SchedulesLogic obSchedulesLogic;

        double[] dbArrMainGridCol = { 0, 40, 10 };
        double[] dbArrMainGridColUnit = { 1, 0, 3 };

        public ScheduleDetails(SchedulesLogic obSchedulesLogic)
        {
            this.obSchedulesLogic = obSchedulesLogic;
            DesignScheduleDetailsUI();
        }

        private void DesignScheduleDetailsUI()
        {
            try
            {
                TelmeRel.Library.StyleLibrary obStyleLibrary = TelmeRel.Library.StyleLibrary.Instance();
                MainGrid = new Grid();
                TelmeRel.Library.CommonFunction.GetInstance().AddRowCol(dbArrMainGridCol, dbArrMainGridColUnit, true, MainGrid, 0);

                SelectScheduleChk = new CheckBox();
                SelectScheduleChk.VerticalAlignment = VerticalAlignment.Center;
                SelectScheduleChk.Margin = new Thickness(0, 0, 5, 0);
                SelectScheduleChk.Visibility = Visibility.Collapsed;
                SelectScheduleChk.Click += SelectScheduleChk_Click;

                DayGrid = new Grid();
                Grid.SetColumn(DayGrid, 1);
                StackPanel DayStack = new StackPanel();
                DayStack.Margin = new Thickness(5);
                DateTb = new TextBlock();
                DateTb.FontWeight = obStyleLibrary.fwBold;
                DateTb.FontSize = obStyleLibrary.dbContentFontSize;
                DayTb = new TextBlock();
                DayTb.FontSize = obStyleLibrary.dbMetaFontSize;
                DayStack.Children.Add(DateTb);
                DayStack.Children.Add(DayTb);
                DayGrid.Children.Add(DayStack);

                ActivityStack = new StackPanel();
                ActivityStack.Margin = new Thickness(5);
                Grid.SetColumn(ActivityStack, 2);

                MainGrid.Children.Add(SelectScheduleChk);
                MainGrid.Children.Add(DayGrid);
                MainGrid.Children.Add(ActivityStack);

                ScheduleBd = new Border();
                ScheduleBd.Child = MainGrid;
                this.Content = ScheduleBd;
                AddDateTextBox();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void AddDateTextBox()
        {
            try
            {
                if (obSchedulesLogic.isOnDateClickAdd)
                {
                    AddActivityTxt = new TextBox();
                    AddActivityTxt.ToolTip = "Add Schedule";
                    AddActivityTxt.KeyDown += AddActivityTxt_KeyDown;
                    ActivityStack.Children.Add(AddActivityTxt);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To show one row per activity of the day
        /// </summary>
        public void UpdateData(schedule obSchedule)
        {
            try
            {
                ActivityStack.Children.Clear();
                foreach (Activity obActivity in obSchedule.lstDateActivity)
                {
                    ScheduleDetails obRow = new ScheduleDetails(obSchedulesLogic);
                    obRow.ShowActivity(obActivity);
                    obRow.evtView += (sender, e) => evtView?.Invoke(sender, e);
                    obRow.evtSelection += (sender, e) => evtSelection?.Invoke(sender, e);
                    ActivityStack.Children.Add(obRow);
                }
                AddDateTextBox();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void ShowActivity(Activity obActivity)
        {
            try
            {
                Tag = obActivity;
                ActivityStack.Children.Clear();
                SelectScheduleChk.Visibility = Visibility.Visible;
                DateTb.Text = obActivity.strTime;
                TextBlock TitleTb = new TextBlock();
                TitleTb.Text = obActivity.strTitle;
                TitleTb.Cursor = Cursors.Hand;
                TitleTb.TextWrapping = TextWrapping.Wrap;
                TitleTb.MouseLeftButtonDown += (sender, e) => evtView?.Invoke(obActivity, EventArgs.Empty);
                ActivityStack.Children.Add(TitleTb);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void SelectScheduleChk_Click(object sender, RoutedEventArgs e)
        {
            evtSelection?.Invoke(this, EventArgs.Empty);
        }

        private void AddActivityTxt_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter && AddActivityTxt.Text.Trim().Length > 0 && Tag is schedule obSchedule)
                {
                    Activity obActivity = new Activity() { strTitle = AddActivityTxt.Text.Trim(), date = obSchedule.strDate };
                    AddActivityTxt.Text = "";
                    evtSubmit?.Invoke(obActivity, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
