using MeetingBar.MeetingScenes;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingSceneViewModels;
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// The details of one meeting, read from GlobalData.AllMeetingInfo, or fetched when the
    /// meeting is not there yet. An empty ID shows nothing (the user has no meetings).
    /// </summary>
    public partial class MeetingDetail : UserControl
    {
        private string meetingId;
        private MeetingDetailInfo meeting;

        public MeetingDetail(string meetingId)
        {
            InitializeComponent();
            this.meetingId = meetingId;
            this.Loaded += MeetingDetail_Loaded;
        }

        private void MeetingDetail_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(meetingId))
            {
                return;
            }
            if (GlobalData.AllMeetingInfo.ContainsKey(meetingId))
            {
                ShowMeeting(GlobalData.AllMeetingInfo[meetingId]);
            }
            else
            {
                AllMeetingViewModel.Instance.GetMeetingDetail(meetingId, ok =>
                {
                    if (ok)
                    {
                        ShowMeeting(GlobalData.AllMeetingInfo[meetingId]);
                    }
                });
            }
        }

        private void ShowMeeting(MeetingDetailInfo mdi)
        {
            meeting = mdi;
            txtMeetingName.Text = mdi.MeetingName;
            DateTime start, end;
            if (DateTime.TryParse(mdi.MeetingStartTime, out start) && DateTime.TryParse(mdi.MeetingEndTime, out end))
            {
                txtMeetingTime.Text = start.ToString("g") + " - " + end.ToString("g");
            }
            runCreator.Text = mdi.CreatorName;
            icParticipants.ItemsSource = mdi.Participants;
            spDetail.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts the invitation on the clipboard as "&lt;name&gt;:##id##", the form the meetings
        /// list of the invited user reads from the clipboard.
        /// </summary>
        private void BtnCopyInvitation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText("<" + meeting.MeetingName + ">:##" + meeting.ID + "##");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the meeting's scene keys and opens its 3D room in the callback.
        /// </summary>
        private void BtnEnterRoom_Click(object sender, RoutedEventArgs e)
        {
            SceneKeysViewModel vm = new SceneKeysViewModel();
            vm.GetMeetingKeys(meeting.ID, keys =>
            {
                MeetingSceneManager.Instance.Open3dWindow(TdWindowType.MeetingRoom, keys.meetingKey, null, Window.GetWindow(this), keys.memberKey);
            }, SceneKeysViewModel.KeyType.meeting);
        }
    }
}
