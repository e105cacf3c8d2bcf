/*
 * Lets the user pick contacts from a supplied list and reports the newly picked IDs back through
 * the SelectedMembers event. The constructor stores the source and already-selected lists, and the
 * Loaded handler adds the title-bar control, creates the view model and fills the list. Each row
 * control (MemberItem) registers itself in memberItems when it loads and starts as Selected or
 * CanSelect. Clicking a row moves it between CanSelect and CanUnselect while keeping
 * mmvm.SelectContacts, addMembers and memberItems in step, and the CanDelete handler undoes the
 * same three. Searching replaces the list's ItemsSource with a filtered copy of sourceDetails.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// SelectableAuthMembers.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableAuthMembers : Window
    {
        /// <summary>
        /// Created in the Loaded handler, so it is null until the window has loaded; the search
        /// handler checks for that.
        /// </summary>
        MembersManagementViewModel mmvm = null;
        //输入的联系人
        List<ContactDetail> sourceDetails = null;
        //已选择的联系人
        List<ContactDetail> selectedDetails = null;
        /// <summary>
        /// IDs picked in this window; it stays null unless a source list was given, and Confirm
        /// only proceeds when it has entries.
        /// </summary>
        List<string> addMembers = null;
        /// <summary>
        /// Row controls keyed by contact ID (the control's Uid), so the CanDelete handler can reset
        /// the matching row; an entry is added when a row loads or is picked, and dropped when it
        /// is unpicked or deleted.
        /// </summary>
        Dictionary<string, MemberItem> memberItems = new Dictionary<string, MemberItem>();

        /// <summary>
        /// Leaves sourceDetails null, so InitializeDataView fills nothing and no list is shown.
        /// </summary>
        public SelectableAuthMembers()
        {
            InitializeComponent();
            this.Loaded += SelectableAuthMembers_Loaded;
        }

        /// <summary>
        /// Keeps references to the caller's lists rather than copies, so RemoveAddDelete later
        /// removes entries from the caller's own source list.
        /// </summary>
        public SelectableAuthMembers(List<ContactDetail> sourceDetails, List<ContactDetail> selectedDetails)
        {
            InitializeComponent();
            if (sourceDetails != null) this.sourceDetails = sourceDetails;
            if (selectedDetails != null) this.selectedDetails = selectedDetails;
            this.Loaded += SelectableAuthMembers_Loaded;
        }

        private void SelectableAuthMembers_Loaded(object sender, RoutedEventArgs e)
        {
            WinState winState = new WinState();
            winState.Window = this;
            winState.IsExit = false;
            winState.CanResize = false;
            winState.SetCloseColor();
            gridState.Children.Add(winState);

            // The view model must exist before InitializeDataView runs, because that method
            // assigns its SelectContacts.
            mmvm = new MembersManagementViewModel();
            this.DataContext = mmvm;

            InitializeDataView();
        }

        /// <summary>
        /// Raised only from Confirm; Members is the view model's live SelectContacts collection,
        /// not a copy.
        /// </summary>
        public event EventHandler<SelectedMembersArgs> SelectedMembers;
        public class SelectedMembersArgs : EventArgs
        {
            public System.Collections.ObjectModel.ObservableCollection<ContactDetail> Members { get; set; }
            public List<string> AddMembers = null;
            public List<string> DeleteMembers = null;
        }

        private void InitializeDataView()
        {
            if (sourceDetails != null)
            {
                // Placeholders are removed before counting, so the count covers real contacts
                // only: a list holding add, delete and one contact leaves 1, which still shows the
                // add hint.
                RemoveAddDelete();
                lvContacts.ItemsSource = sourceDetails;
                //空引导
                if (sourceDetails.Count <= 1)
                {
                    gridAddHint.Visibility = Visibility.Visible;
                }
                this.addMembers = new List<string>();
                mmvm.SelectContacts = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>();
            }
        }

        /// <summary>
        /// Removes the entries whose ID is "add" or "delete" from sourceDetails in place. Any
        /// exception, such as one from an entry with a null ID, is swallowed, and the list stays as
        /// it was at that point.
        /// </summary>
        public void RemoveAddDelete()
        {
            if (sourceDetails.Count > 0)
            {
                try
                {
                    ContactDetail a = sourceDetails.FirstOrDefault(m => m.ID.Equals("add"));
                    ContactDetail d = sourceDetails.FirstOrDefault(m => m.ID.Equals("delete"));
                    if (a != null && sourceDetails.Contains(a))
                    {
                        sourceDetails.Remove(a);
                    }
                    if (d != null && sourceDetails.Contains(d))
                    {
                        sourceDetails.Remove(d);
                    }
                }
                catch
                { }
            }
        }

        #region Events
        /// <summary>
        /// With nothing newly picked it shows the ResSelectAddMember message and keeps the window
        /// open; otherwise it reports the picks and closes.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (addMembers != null && addMembers.Count > 0)
            {
                SelectedMembers?.Invoke(this, new SelectedMembersArgs()
                {
                    Members = mmvm.SelectContacts,
                    AddMembers = addMembers
                });
                this.Close();
            }
            else
            {
                MeetingBar.Views.InfoBox.Show(this.TryFindResource("ResSelectAddMember").ToString(), "", MessageBoxButton.OK);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles removal of an entry in the CanDelete state: it drops the contact from
        /// SelectContacts, returns the matching list row to CanSelect through memberItems and
        /// removes the ID from addMembers. Other states are ignored.
        /// </summary>
        private void SelectedItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (mi.State == SelectState.CanDelete)
            {
                try
                {
                    ContactDetail cd = mmvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid));
                    if (cd != null)
                    {
                        mmvm.SelectContacts.Remove(cd);
                    }
                    if (memberItems.ContainsKey(mi.Uid))
                    {
                        memberItems[mi.Uid].SetState(SelectState.CanSelect);
                        memberItems.Remove(mi.Uid);
                    }
                    if (addMembers.Contains(mi.Uid)) addMembers.Remove(mi.Uid);
                }
                catch
                { }
                return;
            }
        }

        /// <summary>
        /// Toggles a row. CanSelect adds the contact and its ID and marks the row CanUnselect,
        /// CanUnselect reverses that, and a row that is Selected only shows the ResMemberAdded
        /// notice. The state change sits outside the try, so the row still flips even if the list
        /// updates throw.
        /// </summary>
        private void MemberItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (mi.State == SelectState.CanSelect)
            {
                try
                {
                    ContactDetail cd = sourceDetails.FirstOrDefault(c => c.ID.Equals(mi.Uid));
                    if (cd != null) mmvm.SelectContacts.Add(cd);
                    // The Contains check keeps addMembers free of duplicates if the same ID is
                    // picked again.
                    if (!addMembers.Contains(mi.Uid)) addMembers.Add(mi.Uid);
                }
                catch
                { }

                mi.SetState(SelectState.CanUnselect);
                if (!memberItems.ContainsKey(mi.Uid)) memberItems.Add(mi.Uid, mi);
            }
            else if (mi.State == SelectState.CanUnselect)
            {
                try
                {
                    ContactDetail cd = mmvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid));
                    if (cd != null)
                    {
                        mmvm.SelectContacts.Remove(cd);
                    }
                    if (addMembers.Contains(mi.Uid)) addMembers.Remove(mi.Uid);
                }
                catch { }
                mi.SetState(SelectState.CanSelect);
                if (memberItems.ContainsKey(mi.Uid)) memberItems.Remove(mi.Uid);
            }
            else if (mi.State == SelectState.Selected)
            {
                FloatingInfo fi = new FloatingInfo(this.TryFindResource("ResMemberAdded").ToString());
                fi.Show();
            }
        }

        /// <summary>
        /// Registers each row once by Uid. A row whose ID appears in selectedDetails starts as
        /// Selected and only shows a notice when clicked; any other row starts as CanSelect. A
        /// Loaded call for an ID that is already registered changes nothing.
        /// </summary>
        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (!memberItems.ContainsKey(mi.Uid))
            {
                if (selectedDetails.Contains(selectedDetails.FirstOrDefault(d=>d.ID.Equals(mi.Uid))))
                {
                    mi.SetState(SelectState.Selected);
                }
                else
                {
                    mi.SetState(SelectState.CanSelect);
                }
                memberItems.Add(mi.Uid, mi);
            }
        }

        /// <summary>
        /// DragMove throws if the left button is no longer pressed, so that exception is ignored.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { this.DragMove(); } catch { }
        }

        /// <summary>
        /// Re-raises the wheel input as a new MouseWheel event from the ListView, so it bubbles to
        /// the list's ancestors with the list as its source.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }
        #endregion

        #region 检索
        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            if (mmvm != null)
            {
                lvContacts.ItemsSource = SearchContacts(e.SearchText);
            }
        }
        /// <summary>
        /// Returns all source contacts for empty text, or only those whose NickName or Mobile
        /// contains the text as a case-sensitive match. With no source contacts it returns null,
        /// which clears the list. For example, "138" keeps a contact whose Mobile is "13800000000".
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ContactDetail> SearchContacts(string txt)
        {
            System.Collections.ObjectModel.ObservableCollection<ContactDetail> cds = null;
            if (sourceDetails != null && sourceDetails.Count > 0)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return new System.Collections.ObjectModel.ObservableCollection<ContactDetail>(sourceDetails);
                }
                else
                {
                    cds = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>(sourceDetails.Where(cd => cd.NickName.Contains(txt) || cd.Mobile.Contains(txt)));
                }
            }
            return cds;
        }
        #endregion

        #region 空引导
        /// <summary>
        /// Asks the shared EventExpress to go to adding a company member, then closes this window
        /// and its owner.
        /// </summary>
        private void BtnGoAdd_Click(object sender, RoutedEventArgs e)
        {
            EventExpress.Instance.GotoAddCompanyMember();
            this.Close();
            //关闭上级窗口
            this.Owner?.Close();
        }
        #endregion

    }
}
