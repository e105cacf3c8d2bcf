/*
 * Lists the scene styles in a scrollable ListView; each load binds a fresh SceneStyleViewModel and
 * starts its asynchronous fetch.
 */
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// AllMeetingRoomStyle.xaml 的交互逻辑
    /// </summary>
    public partial class AllMeetingRoomStyle : UserControl
    {
        public AllMeetingRoomStyle()
        {
            InitializeComponent();
            this.Loaded += AllMeetingRoomStyle_Loaded;
        }

        private void AllMeetingRoomStyle_Loaded(object sender, RoutedEventArgs e)
        {
            SceneStyleViewModel rsvm = new SceneStyleViewModel();
            //设置DataContext
            this.DataContext = rsvm;
            rsvm.GetSceneStylesAsync();
        }

        /// <summary>
        /// Raises a new MouseWheel event from the ListView with the same delta, so the scroll
        /// bubbles out to the elements around the list.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ((ListView)sender).RaiseEvent(new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = ListView.MouseWheelEvent,
                Source = sender
            });
        }
    }
}
