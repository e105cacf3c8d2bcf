/*
 * Shows the meeting room list. On load it binds to the view model from
 * MeetingRoomsViewModel.Instance, starts an asynchronous fetch of room info, sizes the
 * authorization button by language code, and shows that button only to users with a company group.
 * The button opens the Authorization window as a modal dialog.
 */
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MeetingBar.Universals;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// MeetingRooms.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingRooms : UserControl
    {
        MeetingRoomsViewModel mrvm;
        public MeetingRooms()
        {
            InitializeComponent();
            this.Loaded += MeetingRooms_Loaded;
        }

        private void MeetingRooms_Loaded(object sender, RoutedEventArgs e)
        {
            mrvm = MeetingRoomsViewModel.Instance;
            // The callback ignores the result; any update to the display comes through the
            // DataContext binding.
            mrvm.GetMeetingRoomInfoAsync((ok) =>
            {
                
            });
            this.DataContext = mrvm;

            // Language code "2" gets the wider button, and every other code gets 86.
            if(GlobalData.LanguageCode =="2")
            {
                btnSetAuthorization.Width = 128;
            }
            else
            {
                btnSetAuthorization.Width = 86;
            }
            // Authorization is the company's window, so only a user in a company gets the button.
            btnSetAuthorization.Visibility = string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void BtnSetAuthorization_Click(object sender, RoutedEventArgs e)
        {
            Authorization auth = new Authorization();
            // Setting the owner to the window hosting this control keeps the dialog above it, and
            // ShowDialog blocks until it closes.
            auth.Owner = Window.GetWindow(this);
            auth.ShowDialog();
        }

        /// <summary>
        /// Forwards the wheel as a bubbling MouseWheel event from the ListView so the containing
        /// view still scrolls.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            });
        }
    }
}
