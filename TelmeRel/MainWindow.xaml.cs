using AssistantLib.Logic;
using GalveLio.Logic;
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TabsControlUC;
using TelmeRel.CustomControl.Schedules;
using TelmeRel.CustomControl.Schedules.Library;
using TelmeRel.CustomControl.Schedules.Library.Logic;

namespace TelmeRel
{
    /// <summary>
    /// The program's window: the request queue, and the schedule list in a tab of a TabsMainControl
    /// </summary>
    public partial class MainWindow : Window
    {
        private string strBaseUrl;
        private string strSessionId;
        private ClsQueueLogic obQueueLogic;
        private AssistantLogic obAssistantLogic;
        private TabsMainControl obTabsMainControl;
        private SchedulesListUC obSchedulesListUC;

        public MainWindow()
        {
            InitializeComponent();
            try
            {
                strBaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
                strSessionId = ConfigurationManager.AppSettings["SessionId"];
                string strDataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataDir"]);
                string strTempDir = Path.Combine(strDataDir, "temp") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(strTempDir);

                obQueueLogic = ClsQueueLogic.GetInstance(strDataDir, strTempDir, strBaseUrl, false);
                obQueueLogic.updateSessionId(strSessionId);
                obQueueLogic.StartQueue();
                obAssistantLogic = new AssistantLogic(strBaseUrl, strSessionId);

                obTabsMainControl = new TabsMainControl();
                obTabsMainControl.evtRefresh += ObTabsMainControl_evtRefresh;
                obTabsMainControl.evtResetUI += ObTabsMainControl_evtResetUI;
                this.Content = obTabsMainControl;

                SchedulesLogic obSchedulesLogic = new SchedulesLogic(strBaseUrl, strSessionId, obQueueLogic, obAssistantLogic);
                obSchedulesListUC = new SchedulesListUC(obQueueLogic, obAssistantLogic, obSchedulesLogic, true, true, false, false, false, true, true);
                obAssistantLogic.evtResponse += obSchedulesListUC.HandleResponse;
                obSchedulesListUC.evtView += ObSchedulesListUC_evtView;
                obSchedulesListUC.TypeFilterBd.Visibility = Visibility.Visible;
                obSchedulesListUC.GroupFilterBd.Visibility = Visibility.Visible;
                obTabsMainControl.AddNewTabVertical(obSchedulesListUC, "Schedules", "My Schedule", "schedules");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                MessageBox.Show("TelmeRel could not start: " + ex.Message + "\nCheck BaseUrl, SessionId and DataDir in TelmeRel.exe.config.", "TelmeRel");
            }
        }

        /// <summary>
        /// After the last tab is closed, to open the schedule list again, taken out of the tab that held it
        /// </summary>
        private void ObTabsMainControl_evtResetUI(object sender, EventArgs e)
        {
            try
            {
                if (obSchedulesListUC.Parent is ContentControl obOldTab)
                {
                    obOldTab.Content = null;
                }
                obTabsMainControl.AddNewTabVertical(obSchedulesListUC, "Schedules", "My Schedule", "schedules");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To open the schedule (title, date, time) in a new tab
        /// </summary>
        private void ObSchedulesListUC_evtView(object sender, EventArgs e)
        {
            try
            {
                Activity obActivity = (Activity)sender;
                StackPanel ScheduleStack = new StackPanel();
                ScheduleStack.Margin = new Thickness(20);
                ScheduleStack.Children.Add(new TextBlock() { Text = obActivity.strTitle, FontSize = 20, FontWeight = FontWeights.Bold });
                ScheduleStack.Children.Add(new TextBlock() { Text = obActivity.date });
                ScheduleStack.Children.Add(new TextBlock() { Text = obActivity.strTime });
                obTabsMainControl.AddNewTab(ScheduleStack, obActivity.strTitle, obActivity.strTitle, "schedule-" + obActivity.strId);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Refresh of a tab (its menu or a double-click on its header) reloads a schedule list
        /// </summary>
        private void ObTabsMainControl_evtRefresh(object sender, EventArgs e)
        {
            try
            {
                if (sender is SchedulesListUC obSchedulesListUC)
                {
                    obSchedulesListUC.RefreshScheduleList();
                    obSchedulesListUC.DisplayScheduleOfServer(false, null, null, obSchedulesListUC);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
