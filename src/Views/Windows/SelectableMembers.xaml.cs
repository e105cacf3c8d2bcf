/*
 * Shows the given attendees and passes each item's request to the owner through ReturnAttendee.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// SelectableMembers.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableMembers : Window
    {
        MembersManagementViewModel mmvm = null;
        public SelectableMembers(ObservableCollection<ContactDetail> attendees)
        {
            InitializeComponent();
            mmvm = new MembersManagementViewModel();
            // Copies the attendees into a new collection, so adding or removing items here leaves
            // the caller's collection unchanged.
            mmvm.SelectContacts = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>(attendees);
            this.DataContext = mmvm;
            this.Loaded += SelectableMembers_Loaded;
        }

        private void SelectableMembers_Loaded(object sender, RoutedEventArgs e)
        {
            WinState winState = new WinState();
            winState.Window = this;
            winState.IsExit = false;
            winState.CanResize = false;
            gridState.Children.Add(winState);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer pressed, so that exception is
            // ignored.
            try { this.DragMove(); } catch { }
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        public event EventHandler ReturnAttendee;
        /// <summary>
        /// Passes on the item that raised the event as the sender, with null arguments, so handlers
        /// must read the item from sender.
        /// </summary>
        private void SelectedItem_ReturnAttendee(object sender, EventArgs e)
        {
            ReturnAttendee?.Invoke(sender, null);
        }
    }
}
