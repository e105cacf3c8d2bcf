using MeetingBar.Models.MeetingModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using System;
using System.Windows;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Shows the invitation held in AllMeetingViewModel.InvitationDetail and joins its meeting.
    /// </summary>
    public partial class MeetingInvitation : Window
    {
        private AllMeetingViewModel amvm = null;

        public MeetingInvitation(AllMeetingViewModel amvm)
        {
            InitializeComponent();
            this.amvm = amvm;
            this.Loaded += MeetingInvitation_Loaded;
        }

        private void MeetingInvitation_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState
            {
                Window = this,
                IsExit = false,
                CanResize = false,
            };
            gridState.Children.Add(ws);

            MeetingDetailInfo invitation = amvm.InvitationDetail;
            txtMeetingName.Text = invitation.MeetingName;
            DateTime start, end;
            if (DateTime.TryParse(invitation.MeetingStartTime, out start) && DateTime.TryParse(invitation.MeetingEndTime, out end))
            {
                txtMeetingTime.Text = start.ToString("g") + " - " + end.ToString("g");
            }
            runCreator.Text = invitation.CreatorName;
        }

        /// <summary>
        /// On success the meeting list is fetched again, so the joined meeting shows up in it.
        /// </summary>
        private void BtnJoin_Click(object sender, RoutedEventArgs e)
        {
            btnJoin.IsEnabled = false;
            amvm.JoinMeetingAsync(amvm.InvitationDetail.ID, ok =>
            {
                if (ok)
                {
                    amvm.GetAllMeetingInfoAsync(null, true);
                    this.Close();
                }
                else
                {
                    btnJoin.IsEnabled = true;
                }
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
