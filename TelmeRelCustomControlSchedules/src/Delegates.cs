namespace TelmeRel.CustomControl.Schedules
{
    public delegate TelmeRel.CustomControl.Schedules.Library.Activity delGetSchedule(ScheduleDetails obScheduleDt);

    public delegate void delUpdateUIAfterDelete(bool blStatus, ScheduleDetails obScheduleDt, TelmeRel.CustomControl.Schedules.Library.Activity obSchedule);
}
