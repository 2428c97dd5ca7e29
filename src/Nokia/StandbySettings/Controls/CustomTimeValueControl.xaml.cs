using Microsoft.Phone.Controls;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Nokia.StandbySettings.Controls
{
    /// <summary>
    /// A header and a time picker. ValueChanged is raised by the control itself, with the hour and
    /// minute of the new time.
    /// </summary>
    public partial class CustomTimeValueControl : UserControl
    {
        public CustomTimeValueControl()
        {
            InitializeComponent();
        }

        public event EventHandler<TimeValueEventArgs> ValueChanged;

        public int InitHour { get; set; }
        public int InitMinute { get; set; }

        public string HeaderText
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        /// <summary>
        /// Shows InitHour:InitMinute in the picker.
        /// </summary>
        public void Initialize()
        {
            TimeValue.Value = DateTime.Today.AddHours(InitHour).AddMinutes(InitMinute);
        }

        /// <summary>
        /// True when the chosen time is not InitHour:InitMinute.
        /// </summary>
        public bool HasChanged()
        {
            return TimeValue.Value.HasValue && (TimeValue.Value.Value.Hour != InitHour || TimeValue.Value.Value.Minute != InitMinute);
        }

        /// <summary>
        /// The chosen time as text, for example "23:15".
        /// </summary>
        public string StateName()
        {
            return TimeValue.Value.HasValue ? TimeValue.Value.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : "";
        }

        private void TimeValue_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            if (e.NewDateTime.HasValue && ValueChanged != null)
            {
                ValueChanged(this, new TimeValueEventArgs(e.NewDateTime.Value.Hour, e.NewDateTime.Value.Minute));
            }
        }
    }

    public class TimeValueEventArgs : EventArgs
    {
        public TimeValueEventArgs(int hour, int minute)
        {
            Hour = hour;
            Minute = minute;
        }

        public int Hour { get; private set; }
        public int Minute { get; private set; }
    }
}
