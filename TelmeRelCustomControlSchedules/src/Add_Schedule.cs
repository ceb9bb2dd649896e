using System;
using System.Windows.Controls;

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// The form to add a schedule: its EditSchedule, handing on Submit (sender = the new Activity) and Back
    /// </summary>
    public class Add_Schedule : UserControl
    {
        public EditSchedule obEditSchedule;

        public event EventHandler evtBack;
        public event EventHandler evtSubmit;

        public Add_Schedule()
        {
            obEditSchedule = new EditSchedule();
            obEditSchedule.evtBack += (sender, e) => evtBack?.Invoke(sender, e);
            obEditSchedule.evtSubmit += (sender, e) => evtSubmit?.Invoke(sender, e);
            this.Content = obEditSchedule;
        }
    }
}
