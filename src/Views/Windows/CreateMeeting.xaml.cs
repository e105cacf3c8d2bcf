using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Creates a meeting in the user's free room from a subject, a day, a start and an end time
    /// and the attendees given, to which SelectableAddMembers adds. The creator is always an
    /// attendee and counts toward the room's 5.
    /// </summary>
    public partial class CreateMeeting : Window
    {
        private AllMeetingViewModel amvm = null;
        private List<ContactDetail> attendees = null;

        /// <summary>
        /// Raised after the meeting was created and the meeting list fetched again.
        /// </summary>
        public event EventHandler MeetingCreated;

        public CreateMeeting(List<ContactDetail> attendees)
        {
            InitializeComponent();
            amvm = AllMeetingViewModel.Instance;
            this.attendees = attendees ?? new List<ContactDetail>();
            if (!this.attendees.Any(a => a.ID == GlobalData.UserDetailInfo.id))
            {
                this.attendees.Insert(0, new ContactDetail()
                {
                    ID = GlobalData.UserDetailInfo.id,
                    NickName = GlobalData.Account.name,
                    Mobile = GlobalData.UserDetailInfo.mobile,
                    HeadImg = GlobalData.UserDetailInfo.headImg
                });
            }
            this.Loaded += CreateMeeting_Loaded;
        }

        private void CreateMeeting_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState
            {
                Window = this,
                IsExit = false,
                CanResize = false,
            };
            gridState.Children.Add(ws);

            dpDate.SelectedDate = DateTime.Today;
            cbStartHour.ItemsSource = TimeSource.Hours;
            cbEndHour.ItemsSource = TimeSource.Hours;
            cbStartMinute.ItemsSource = TimeSource.Minutes;
            cbEndMinute.ItemsSource = TimeSource.Minutes;
            // The next full hour, for one hour.
            int hour = Math.Min(DateTime.Now.Hour + 1, 23);
            cbStartHour.SelectedIndex = hour;
            cbEndHour.SelectedIndex = hour + 1;
            cbStartMinute.SelectedIndex = 0;
            cbEndMinute.SelectedIndex = 0;
            lvAttendees.ItemsSource = attendees;
        }

        private void BtnAddMembers_Click(object sender, RoutedEventArgs e)
        {
            // The free room: at most 5 attendees, the creator included.
            SelectableAddMembers sam = new SelectableAddMembers(false, attendees.ToList(), 5);
            sam.Owner = this;
            sam.ReturnMembers += (obj, arg) =>
            {
                attendees = arg.Members.ToList();
                lvAttendees.ItemsSource = attendees;
            };
            sam.ShowDialog();
        }

        /// <summary>
        /// Hour "24" is midnight at the end of the day.
        /// </summary>
        private DateTime GetTime(System.Windows.Controls.ComboBox hour, System.Windows.Controls.ComboBox minute)
        {
            return dpDate.SelectedDate.Value.Date.AddHours(int.Parse(hour.SelectedValue.ToString())).AddMinutes(int.Parse(minute.SelectedValue.ToString()));
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            string subject = txtSubject.Text.Trim();
            if (string.IsNullOrEmpty(subject))
            {
                InfoBox.Show(this.TryFindResource("ResMeetingSubjectEmpty").ToString(), "", MessageBoxButton.OK);
                return;
            }
            if (dpDate.SelectedDate == null)
            {
                dpDate.SelectedDate = DateTime.Today;
            }
            DateTime start = GetTime(cbStartHour, cbStartMinute);
            DateTime end = GetTime(cbEndHour, cbEndMinute);
            if (end <= start)
            {
                InfoBox.Show(this.TryFindResource("ResEndAfterStart").ToString(), "", MessageBoxButton.OK);
                return;
            }
            btnConfirm.IsEnabled = false;
            amvm.CreateMeetingAsync(subject, start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"),
                attendees.Select(a => a.ID).ToList(), ok =>
                {
                    if (!ok)
                    {
                        btnConfirm.IsEnabled = true;
                        return;
                    }
                    amvm.GetAllMeetingInfoAsync(has =>
                    {
                        MeetingCreated?.Invoke(this, null);
                        this.Close();
                    }, true);
                });
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { this.DragMove(); } catch { }
        }
    }
}
