using System;
using System.Windows;
using System.Windows.Controls;
using TelmeRel.CustomControl.Schedules.Library;
using TelmeRel.CustomControl.Schedules.Library.Logic;

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// Title, date and time of a new schedule, with Submit and Back
    /// </summary>
    public class EditSchedule : UserControl
    {
        public Grid BaseGrid;
        public TextBox TitleTxt;
        public DatePicker ScheduleDp;
        public TextBox TimeTxt;
        public Button SubmitBtn;
        public Button BackBtn;
        public SchedulesLogic obSchedulesLogic;

        public event EventHandler evtBack;
        public event EventHandler evtSubmit;

        double[] dbArrBaseGridCol = { 80, 10 };
        double[] dbArrBaseGridColUnit = { 0, 3 };
        double[] dbArrBaseGridRow = { 0, 0, 0, 0 };
        double[] dbArrBaseGridRowUnit = { 1, 1, 1, 1 };

        public EditSchedule()
        {
            try
            {
                TelmeRel.Library.CommonFunction obCommonFun = TelmeRel.Library.CommonFunction.GetInstance();
                BaseGrid = new Grid();
                BaseGrid.Margin = new Thickness(20);
                obCommonFun.AddRowCol(dbArrBaseGridCol, dbArrBaseGridColUnit, true, BaseGrid, 0);
                obCommonFun.AddRowCol(dbArrBaseGridRow, dbArrBaseGridRowUnit, false, BaseGrid, 0);

                TitleTxt = new TextBox();
                ScheduleDp = new DatePicker();
                TimeTxt = new TextBox();
                AddField("Title", TitleTxt, 0);
                AddField("Date", ScheduleDp, 1);
                AddField("Time", TimeTxt, 2);

                SubmitBtn = new Button() { Content = "Submit", Width = 80, Margin = new Thickness(0, 0, 10, 0) };
                SubmitBtn.Click += SubmitBtn_Click;
                BackBtn = new Button() { Content = "Back", Width = 80 };
                BackBtn.Click += (sender, e) => evtBack?.Invoke(this, EventArgs.Empty);
                StackPanel ButtonStack = new StackPanel() { Orientation = Orientation.Horizontal };
                ButtonStack.Children.Add(SubmitBtn);
                ButtonStack.Children.Add(BackBtn);
                Grid.SetRow(ButtonStack, 3);
                Grid.SetColumn(ButtonStack, 1);
                BaseGrid.Children.Add(ButtonStack);

                this.Content = BaseGrid;
                ResetSchedule();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void AddField(string strLabel, Control obField, int intRow)
        {
            TextBlock LabelTb = new TextBlock() { Text = strLabel, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(LabelTb, intRow);
            obField.Margin = new Thickness(0, 0, 0, 10);
            Grid.SetRow(obField, intRow);
            Grid.SetColumn(obField, 1);
            BaseGrid.Children.Add(LabelTb);
            BaseGrid.Children.Add(obField);
        }

        public void ResetSchedule()
        {
            try
            {
                TitleTxt.Text = "";
                ScheduleDp.SelectedDate = DateTime.Today;
                TimeTxt.Text = "";
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TitleTxt.Text.Trim().Length > 0)
                {
                    Activity obActivity = new Activity()
                    {
                        strTitle = TitleTxt.Text.Trim(),
                        date = (ScheduleDp.SelectedDate ?? DateTime.Today).ToString("yyyy-MM-dd"),
                        strTime = TimeTxt.Text.Trim()
                    };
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
