using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// A row of the meeting list: name and time, with delete and complaint buttons. Uid is the
    /// meeting's ID.
    /// </summary>
    public partial class MeetingItem : UserControl
    {
        public MeetingItem()
        {
            InitializeComponent();
        }

        public event EventHandler DeleteMeeting;
        public event EventHandler ComplaintMeeting;

        public static readonly DependencyProperty MeetingNameProperty = DependencyProperty.Register("MeetingName", typeof(string), typeof(MeetingItem),
            new FrameworkPropertyMetadata((d, e) => { (d as MeetingItem).txtMeetingName.Text = e.NewValue as string; }));
        public string MeetingName
        {
            get { return (string)GetValue(MeetingNameProperty); }
            set { SetValue(MeetingNameProperty, value); }
        }

        /// <summary>
        /// "0" not started, "1" under way, any other value over.
        /// </summary>
        public static readonly DependencyProperty MeetingStatusProperty = DependencyProperty.Register("MeetingStatus", typeof(string), typeof(MeetingItem));
        public string MeetingStatus
        {
            get { return (string)GetValue(MeetingStatusProperty); }
            set { SetValue(MeetingStatusProperty, value); }
        }

        public static readonly DependencyProperty MeetingStartTimeProperty = DependencyProperty.Register("MeetingStartTime", typeof(string), typeof(MeetingItem),
            new FrameworkPropertyMetadata((d, e) => { (d as MeetingItem).ShowTime(); }));
        public string MeetingStartTime
        {
            get { return (string)GetValue(MeetingStartTimeProperty); }
            set { SetValue(MeetingStartTimeProperty, value); }
        }

        public static readonly DependencyProperty MeetingEndTimeProperty = DependencyProperty.Register("MeetingEndTime", typeof(string), typeof(MeetingItem),
            new FrameworkPropertyMetadata((d, e) => { (d as MeetingItem).ShowTime(); }));
        public string MeetingEndTime
        {
            get { return (string)GetValue(MeetingEndTimeProperty); }
            set { SetValue(MeetingEndTimeProperty, value); }
        }

        /// <summary>
        /// "1" marks the selected meeting.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(string), typeof(MeetingItem),
            new FrameworkPropertyMetadata((d, e) =>
            {
                (d as MeetingItem).borderMain.Background = (e.NewValue as string) == "1" ? Brushes.Gainsboro : Brushes.Transparent;
            }));
        public string IsChecked
        {
            get { return (string)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private void ShowTime()
        {
            DateTime start, end;
            if (DateTime.TryParse(MeetingStartTime, out start) && DateTime.TryParse(MeetingEndTime, out end))
            {
                txtMeetingTime.Text = start.ToString("g") + " - " + end.ToString("t");
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteMeeting?.Invoke(this, null);
        }

        private void BtnComplaint_Click(object sender, RoutedEventArgs e)
        {
            ComplaintMeeting?.Invoke(this, null);
        }
    }
}
