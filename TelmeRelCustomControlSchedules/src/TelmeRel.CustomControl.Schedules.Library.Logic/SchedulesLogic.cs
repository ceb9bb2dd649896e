using AssistantLib.Data;
using AssistantLib.Logic;
using GalveLio.Data;
using GalveLio.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using VisualPanel;

namespace TelmeRel.CustomControl.Schedules.Library.Logic
{
    /// <summary>
    /// The month's schedules from the server, and adding and deleting them through the request queue
    /// </summary>
    public class SchedulesLogic
    {
        /// <summary>
        /// True while the first load runs; AddMonthYearAccServer ends it
        /// </summary>
        public static bool blStartUp = true;
        public static bool blSelection = false;

        public bool isOnDateClickAdd = true;
        public string strParentStatus = "Active";
        public string strActivtyTypeId = "none";
        public string strGroupFilterId = "none";
        public List<VisualPanelData> lstTypeVD = new List<VisualPanelData>();
        public List<VisualPanelData> lstGroupVD = new List<VisualPanelData>();
        public List<schedule> lstSchedules = new List<schedule>();

        /// <summary>
        /// sender = the Activity; e = null for a new one, else EventArgs.Empty; raised on the UI thread
        /// </summary>
        public event EventHandler evtDisplayQueueMessage;

        private string strBaseUrl;
        private string strSessionId;
        private ClsQueueLogic obQueueLogic;
        private AssistantLogic obAssistantLogic;
        private Dispatcher obDispatcher;
        private WebServiceAPI obWebServiceAPI = new WebServiceAPI();
        private Dictionary<string, Activity> dicQueuedActivity = new Dictionary<string, Activity>();

        public SchedulesLogic(string strBaseUrl, string strSessionId, ClsQueueLogic obQueueLogic, AssistantLogic obAssistantLogic)
        {
            this.strBaseUrl = strBaseUrl;
            this.strSessionId = strSessionId;
            this.obQueueLogic = obQueueLogic;
            this.obAssistantLogic = obAssistantLogic;
            obDispatcher = Dispatcher.CurrentDispatcher;
            obQueueLogic.evtOperationResult += ObQueueLogic_evtOperationResult;
        }

        #region Month and year

        public int GetSelectedMonth(ComboBox MonthCmb)
        {
            if (MonthCmb != null && MonthCmb.SelectedIndex >= 0)
            {
                return MonthCmb.SelectedIndex + 1;
            }
            return DateTime.Now.Month;
        }

        public int GetSelectedYear(ComboBox YearCmb)
        {
            if (YearCmb != null && YearCmb.SelectedItem != null)
            {
                return int.Parse(YearCmb.SelectedItem.ToString());
            }
            return DateTime.Now.Year;
        }

        /// <summary>
        /// MM-yyyy
        /// </summary>
        public string GetSelectedMY(ComboBox MonthCmb, ComboBox YearCmb)
        {
            return GetSelectedMonth(MonthCmb).ToString("00") + "-" + GetSelectedYear(YearCmb);
        }

        public void AddMonthYearAccServer(ComboBox MonthCmb, ComboBox YearCmb, int intFromYear, int intToYear)
        {
            try
            {
                MonthCmb.Items.Clear();
                for (int intMonth = 1; intMonth <= 12; intMonth++)
                {
                    MonthCmb.Items.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(intMonth));
                }
                YearCmb.Items.Clear();
                for (int intYear = intFromYear; intYear <= intToYear; intYear++)
                {
                    YearCmb.Items.Add(intYear);
                }
                MonthCmb.SelectedIndex = DateTime.Now.Month - 1;
                YearCmb.SelectedItem = DateTime.Now.Year;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
            blStartUp = false;
        }

        #endregion

        #region Server

        public bool GetSchedulesListFromServer(string strMy, string strFilter, bool blUpdateMonthYearCmb, int intInternet, string strMonth, int intYear, ComboBox MonthCmb, ComboBox YearCmb, Dispatcher obUIDispatcher)
        {
            try
            {
                if (intInternet == 0)
                {
                    return false;
                }
                string strResult = obWebServiceAPI.GetPost(strBaseUrl, "schedules", strSessionId, new string[] { "my", strMy, "filter", strFilter,
                    "type", ClsQueueLogic.ReplaceSpecialCharToAscii(strActivtyTypeId), "group", ClsQueueLogic.ReplaceSpecialCharToAscii(strGroupFilterId) });
                return HandleResponse(strResult, blUpdateMonthYearCmb, MonthCmb, YearCmb, intYear, strMonth, obUIDispatcher);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        public void GetSchedulesListFromServerUsingAssistant(string strMy, string strFilter, bool blUpdateMonthYearCmb, string strMonth, int intYear)
        {
            try
            {
                AssistantData obAssistantData = new AssistantData() { strApiName = "schedules" };
                obAssistantData.parameters["my"] = strMy;
                obAssistantData.parameters["filter"] = strFilter;
                obAssistantData.parameters["type"] = strActivtyTypeId;
                obAssistantData.parameters["group"] = strGroupFilterId;
                obAssistantData.nonParameters["blUpdateMonthYearCmb"] = blUpdateMonthYearCmb.ToString();
                obAssistantLogic.SendRequest(obAssistantData);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To put the listed schedules as live activities into their days, and keep the types and groups; true when status was 1
        /// </summary>
        public bool HandleResponse(string strResult, bool blUpdateMonthYearCmb, ComboBox MonthCmb, ComboBox YearCmb, int intYear, string strMonth, Dispatcher obUIDispatcher)
        {
            try
            {
                if (string.IsNullOrEmpty(strResult))
                {
                    return false;
                }
                Dictionary<string, object> dicResult = obWebServiceAPI.GetServiceResponse(strResult);
                if (dicResult["status"].ToString() != "1")
                {
                    return false;
                }
                foreach (Dictionary<string, object> dicSchedule in (IEnumerable)dicResult["schedules"])
                {
                    Activity obActivity = new Activity()
                    {
                        strId = dicSchedule["id"].ToString(),
                        strTitle = dicSchedule["title"].ToString(),
                        date = dicSchedule["date"].ToString(),
                        strTime = dicSchedule["time"].ToString(),
                        strStatus = dicSchedule["status"].ToString(),
                        strQueueStatus = "live"
                    };
                    schedule obDay = lstSchedules.Find(obSchedule => obSchedule.strDate == obActivity.date);
                    if (obDay != null)
                    {
                        obDay.lstDateActivity.Add(obActivity);
                    }
                }
                lstTypeVD = GetVisualPanelData(dicResult["types"], "type.png");
                lstGroupVD = GetVisualPanelData(dicResult["groups"], "group.png");
                if (blUpdateMonthYearCmb && MonthCmb != null && YearCmb != null)
                {
                    obUIDispatcher.Invoke(new Action(() =>
                    {
                        if (MonthCmb.Items.Count == 0 || YearCmb.Items.Count == 0)
                        {
                            AddMonthYearAccServer(MonthCmb, YearCmb, 2014, DateTime.Now.Year + 5);
                        }
                    }));
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        private List<VisualPanelData> GetVisualPanelData(object obList, string strImage)
        {
            List<VisualPanelData> lstData = new List<VisualPanelData>();
            foreach (Dictionary<string, object> dicItem in (IEnumerable)obList)
            {
                lstData.Add(new VisualPanelData() { strId = dicItem["id"].ToString(), strName = dicItem["name"].ToString(), strImagePath = TelmeRel.Library.CommonStaticData.strImagePath + strImage });
            }
            return lstData;
        }

        public void UpdateActivitiesCount(TextBlock ScheduleCountTxt)
        {
            try
            {
                int intCount = lstSchedules.Sum(obSchedule => obSchedule.lstDateActivity.Count);
                ScheduleCountTxt.Text = intCount == 0 ? "No Schedules" : intCount == 1 ? "1 Schedule" : intCount + " Schedules";
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion

        #region Queue

        /// <summary>
        /// To send a new schedule through the queue; it turns live when the queue reports it done
        /// </summary>
        public void AddInQueue(Activity obActivity, bool blIsNew)
        {
            try
            {
                obActivity.strQueueStatus = "queue";
                string strVerifyId = Guid.NewGuid().ToString("N");
                lock (dicQueuedActivity)
                {
                    dicQueuedActivity[strVerifyId] = obActivity;
                }
                obQueueLogic.handleObject(new ClsHeaderQueue()
                {
                    strVerifyId = strVerifyId,
                    strOperation = obActivity.strQueueOperation,
                    strObjType = "schedule",
                    strObjectId = obActivity.strId,
                    strApiName = "addschedule",
                    objHashMapData = new Dictionary<string, string>() { { "title", obActivity.strTitle }, { "date", obActivity.date }, { "time", obActivity.strTime }, { "status", obActivity.strStatus }, { "verify", strVerifyId } }
                });
                obQueueLogic.StartQueue();
                DisplayQueueMessage(obActivity, blIsNew ? null : EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To queue the deletion of a schedule and take it out of its day; true when queued
        /// </summary>
        public bool DeleteScheduleLogic(Activity obActivity, ClsQueueLogic obQueue)
        {
            try
            {
                string strVerifyId = Guid.NewGuid().ToString("N");
                obQueue.handleObject(new ClsHeaderQueue()
                {
                    strVerifyId = strVerifyId,
                    strOperation = "delete",
                    strObjType = "schedule",
                    strObjectId = obActivity.strId,
                    strApiName = "deleteschedule",
                    objHashMapData = new Dictionary<string, string>() { { "id", obActivity.strId }, { "verify", strVerifyId } }
                });
                obQueue.StartQueue();
                schedule obDay = lstSchedules.Find(obSchedule => obSchedule.strDate == obActivity.date);
                if (obDay != null)
                {
                    obDay.lstDateActivity.Remove(obActivity);
                }
                DisplayQueueMessage(obActivity, EventArgs.Empty);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        private void ObQueueLogic_evtOperationResult(object sender, ClsQResultArgs e)
        {
            try
            {
                Activity obActivity;
                lock (dicQueuedActivity)
                {
                    if (!dicQueuedActivity.TryGetValue(e.objClsHeaderQueue.strVerifyId, out obActivity))
                    {
                        return;
                    }
                    dicQueuedActivity.Remove(e.objClsHeaderQueue.strVerifyId);
                }
                if (string.IsNullOrEmpty(e.strResult))
                {
                    return;
                }
                Dictionary<string, object> dicResult = obWebServiceAPI.GetServiceResponse(e.strResult);
                if (dicResult["status"].ToString() == "1")
                {
                    if (dicResult.ContainsKey("id"))
                    {
                        obActivity.strId = dicResult["id"].ToString();
                    }
                    obActivity.strQueueStatus = "live";
                    DisplayQueueMessage(obActivity, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void DisplayQueueMessage(Activity obActivity, EventArgs e)
        {
            obDispatcher.Invoke(new Action(() => evtDisplayQueueMessage?.Invoke(obActivity, e)));
        }

        #endregion
    }
}
