/*
 * Settings page for activating a meeting room with a 32-character code or for adding time to an
 * existing room. On load it checks whether the user belongs to a company group: if so it fetches
 * the company, locks its name, binds the shared meeting-room list and shows the room-time panel;
 * otherwise the company name is typed in. The radio buttons set tag, which picks the add-room or
 * add-time path in the activate handler. Clicking a room in the list stores its Uid as the room to
 * recharge. The agreement box must be ticked before either path runs.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.Windows;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// 5_1_2 激活
    /// </summary>
    public partial class Activate : UserControl
    {
        /// <summary>
        /// Created anew on each Loaded event.
        /// </summary>
        private ActivateViewModel avm = null;

        /// <summary>
        /// Null until the company lookup answers; the company-group add-room path does nothing
        /// while it is null.
        /// </summary>
        private CompanyInfo companyInfo = null;

        /// <summary>
        /// Either "addroom" or "addtime", taken from the clicked radio button's Tag; starts on
        /// adding a room.
        /// </summary>
        private string tag = "addroom";

        /// <summary>
        /// Uid of the room picked in the list; empty until one is picked, which blocks recharging.
        /// </summary>
        private string roomID = string.Empty;

        public Activate()
        {
            InitializeComponent();

            this.Loaded += Activate_Loaded;
        }

        private void Activate_Loaded(object sender, RoutedEventArgs e)
        {
            avm = new ActivateViewModel();
            // A non-empty company group id means rooms are added under the fetched company instead
            // of under a typed company name.
            if (!string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
            {
                spRoomTime.Visibility = Visibility.Visible;
                avm.GetCompanyInfoAsync((info) =>
                {
                    companyInfo = info;
                    txtConpany.Text = info.CompanyName;
                    txtConpany.IsReadOnly = true;
                });
                this.DataContext = MeetingRoomsViewModel.Instance;
                // Loads the room list bound through the DataContext; the callback ignores the
                // result.
                MeetingRoomsViewModel.Instance.GetMeetingRoomInfoAsync((ok) => { });
            }
            else
            {
                spRoomTime.Visibility = Visibility.Collapsed;
                txtConpany.IsReadOnly = false;
            }
            // Language code "2" gets a wider activate button, 128 instead of 86.
            if (GlobalData.LanguageCode == "2")
            {
                btnActivate.Width = 128;
            }
            else
            {
                btnActivate.Width = 86;
            }
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (cbAgree.IsChecked != true)
            {
                FloatingInfo floatingInfo = new FloatingInfo(this.TryFindResource("ResUserServiceAgreement").ToString());
                floatingInfo.Show();
                return;
            }
            if (tag == "addroom")
            {
                if (!string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
                {
                    // VerifyInfo(true) skips the company-name rule because the name comes from the
                    // fetched company; the request also needs companyInfo, so a click before the
                    // lookup returns sends nothing.
                    if (VerifyInfo(true) && companyInfo != null)
                    {
                        avm.AddMeetingRoomAsync(companyInfo.ID, txtMeetingRoom.Text.Trim(), txtActivateCode.Text.Trim(),
                            (ok) =>
                            {
                                InfoBox.Show(this.TryFindResource("ResActivationSuccessful").ToString(), "", MessageBoxButton.OK);
                            });
                    }
                }
                else
                {
                    if (VerifyInfo())
                    {
                        txtConpany.IsReadOnly = false;
                        avm.ActivateMeetingAsync(txtConpany.Text.Trim(), txtMeetingRoom.Text.Trim(), txtActivateCode.Text.Trim(),
                            (ok) =>
                            {
                                InfoBox.Show(this.TryFindResource("ResActivationSuccessful").ToString(), "", MessageBoxButton.OK);

                            });
                    }
                }
            }
            else if (tag == "addtime")
            {
                // Recharging checks only the code, with the same empty and 32-character rules as
                // VerifyInfo; the length is measured on the untrimmed text while the trimmed text
                // is sent.
                if (string.IsNullOrEmpty(txtActivateCode.Text))
                {
                    InfoBox.Show(this.TryFindResource("ResActivateCodeNull").ToString(), "", MessageBoxButton.OK);
                    return;
                }
                if (txtActivateCode.Text.Length != 32)
                {
                    InfoBox.Show(this.TryFindResource("ResCorrectActivationCode").ToString(), "", MessageBoxButton.OK);
                    return;
                }
                // A room must have been picked in the list first, because roomID is set only by
                // clicking one.
                if (!string.IsNullOrEmpty(roomID))
                    avm.RechargeMeetingRoomAsync(roomID, txtActivateCode.Text.Trim(), (ok) =>
                    {
                        InfoBox.Show(this.TryFindResource("ResActivationSuccessful").ToString(), "", MessageBoxButton.OK);
                    });
                else
                {
                    InfoBox.Show("请选择要续费的会议室", "", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Shows the first failing rule and returns false; passing true omits the company-name
        /// rule. The room name needs at least 2 characters and at most 60 bytes in UTF-16 after
        /// trimming, so 30 characters pass and 31 (62 bytes) fail. The code must be exactly 32
        /// characters.
        /// </summary>
        private bool VerifyInfo(bool add = false)
        {
            if (!add)
            {
                if (string.IsNullOrEmpty(txtConpany.Text))
                {
                    InfoBox.Show(this.TryFindResource("ResCompanyNameEmpty").ToString(), "", MessageBoxButton.OK);
                    return false;
                }
            }
            if (string.IsNullOrEmpty(txtMeetingRoom.Text))
            {
                InfoBox.Show(this.TryFindResource("ResMeetingRoomEmpty").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            if (txtMeetingRoom.Text.Length < 2)
            {
                InfoBox.Show(this.TryFindResource("ResMeetingRoomNameReEnter").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            var s = Encoding.Unicode.GetBytes(txtMeetingRoom.Text.Trim());
            if (s.Length > 60)
            {
                InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            if (string.IsNullOrEmpty(txtActivateCode.Text))
            {
                InfoBox.Show(this.TryFindResource("ResActivateCodeNull").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            if (txtActivateCode.Text.Length != 32)
            {
                InfoBox.Show(this.TryFindResource("ResCorrectActivationCode").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        private void StackPanel_Click(object sender, RoutedEventArgs e)
        {
            // Expects the click to come from a RadioButton carrying a Tag; the room list is shown
            // only when adding time.
            tag = ((e.Source as RadioButton).Tag).ToString();
            if (tag == "addroom")
            {
                expRoom.Visibility = Visibility.Collapsed;
            }
            else if (tag == "addtime")
            {
                expRoom.Visibility = Visibility.Visible;
            }
        }

        //会议室列表
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Builds a fresh MouseWheelEvent with the same device, timestamp and delta and raises it
        /// on the list itself, with the list as source.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        private void RadioButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selected = sender as RadioButton;
            //系统会议室名称
            expRoom.Header = selected.Content;
            // The room's Uid becomes roomID for recharging, while the header shows the room's
            // content and the list collapses.
            roomID = selected.Uid;
            expRoom.IsExpanded = false;
        }

        private void BtnProtocol_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same launch as the other agreement links, with errors ignored.
                Process.Start("explorer.exe", "http://h5.meetvendor.example/privacy.html");
            }
            catch
            {

            }
        }
    }
}
