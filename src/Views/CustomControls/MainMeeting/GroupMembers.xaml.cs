/*
 * Shows a group's members in a meeting view and lets the user add or remove members, rename the
 * group and start a meeting with them. The caller assigns gmvm and calls AddDelete, which puts two
 * placeholder entries with IDs "add" and "delete" at the front of MemberDetails. The avatar click
 * handler treats those two as commands and every other avatar as a member, and lists returned from
 * the dialogs lose their first two entries before being stored as group members. Results from the
 * add, delete and rename dialogs are written both to gmvm and to the matching GroupInfo in
 * ContactsViewModel.Instance. Renaming is a two-state edit controlled by isEdit: the first click
 * swaps the title for a text box, and a second click, Enter or losing focus commits through
 * ChangeGroupName.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.Windows;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// 开会：成员视图
    /// </summary>
    public partial class GroupMembers : UserControl
    {
        /// <summary>
        /// Supplies MemberDetails for every member action; it is assigned from outside after
        /// construction and must be set before AddDelete or any click handler runs.
        /// </summary>
        public MeetingBar.ViewModels.MeetingViewModels.GroupMembersViewModel gmvm = null;
        public event EventHandler DeleteGroup;      //删除组
        public event EventHandler MeetingCreated;   //会议创建事件
        /// <summary>
        /// Identifies the group in service calls and in lookups of
        /// ContactsViewModel.Instance.GroupInfos.
        /// </summary>
        String groupID;
        /// <summary>
        /// True while the rename text box is shown; ChangeGroupName does nothing while it is false.
        /// </summary>
        bool isEdit = false;
        public GroupMembers(String id)
        {
            InitializeComponent();
            this.groupID = id;
            this.Loaded += GroupMembers_Loaded;
        }

        /// <summary>
        /// Write-only; a null or empty value is ignored, so the current title stays.
        /// </summary>
        public string GroupName
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    this.txtTitle.Text = value;
            }
        }
        private void GroupMembers_Loaded(object sender, RoutedEventArgs e)
        {
            // Language code "2" gets a wider create-meeting button (120) than all other codes
            // (86).
            if (GlobalData.LanguageCode == "2")
            {
                btnCreateMeeting.Width = 120;
            }
            else
            {
                btnCreateMeeting.Width = 86;
            }
        }

        /// <summary>
        /// Does nothing if gmvm or its list is null. Later code drops the first two entries with
        /// Skip(2), so these placeholders must stay at indexes 0 and 1.
        /// </summary>
        public void AddDelete()
        {
            ContactDetail add = new ContactDetail()
            {
                ID = "add"
            };
            ContactDetail delete = new ContactDetail()
            {
                ID = "delete"
            };

            if (gmvm != null && gmvm.MemberDetails != null)
            {
                gmvm.MemberDetails.Insert(0, add);
                gmvm.MemberDetails.Insert(1, delete);
            }

        }


        /// <summary>
        /// 删除组按钮
        /// </summary>
        private void BtnDeleteGroup_Click(object sender, RoutedEventArgs e)
        {
            DeleteGroup?.Invoke(this, null);
        }
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Copies the wheel input into a new MouseWheel event raised from the list view, so
            // MouseWheel handlers on it and its ancestors receive the scroll.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            (sender as ListView).RaiseEvent(eventArg);
        }

        private void MemberManagement_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BtnCreateMeeting_Click(object sender, RoutedEventArgs e)
        {
            // Skip(2) removes the two placeholders, so the dialog gets only real members;
            // forwarding MeetingCreated lets this control's listeners learn of the new meeting.
            CreateMeeting c = new CreateMeeting(gmvm.MemberDetails.Skip(2).ToList());
            c.Owner = Window.GetWindow(this);
            c.MeetingCreated += (object obj, EventArgs arg) => { MeetingCreated?.Invoke(this, arg); };
            c.ShowDialog();
        }

        private void AttendeeAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AttendeeAvatar s = sender as AttendeeAvatar;
            // Uid carries the entry's ID; an avatar with an empty Uid does nothing.
            if (!string.IsNullOrEmpty(s.Uid))
            {
                if (s.Uid == "add")
                {
                    // The selection dialog receives the whole list, placeholders included.
                    SelectableAddMembers f = new SelectableAddMembers(true, gmvm.MemberDetails.ToList(), 200, false, true);
                    f.Owner = Window.GetWindow(this);
                    f.ReturnMembers += (object s1, SelectableAddMembers.ReturnMembersArgs arg) =>
                    {
                        // An empty selection makes no service call.
                        if (arg.AddMembers.Count > 0)
                        {
                            MembersManagementViewModel.Instance.AddGroupMembersAsync(groupID, arg.AddMembers, isAdded =>
                            {
                                GroupInfo g = ContactsViewModel.Instance.GroupInfos.FirstOrDefault(g1 => g1.ID.Equals(groupID));
                                // Replaces the cached group's member list with the returned list,
                                // less its two placeholders.
                                g.Members = arg.Members.Skip(2).Select(m =>
                                {
                                    return new GroupMember()
                                    {
                                        MemberID = m.ID,
                                        GroupId = this.groupID

                                    };
                                }).ToList();

                                // The count leaves out the two placeholders: 7 returned entries
                                // give a MemberCount of "5".
                                ContactsViewModel.Instance.GroupInfos.FirstOrDefault(g1 => g1.ID.Equals(groupID)).MemberCount = (arg.Members.Count - 2).ToString();
                                // The control's list takes the returned list with its
                                // placeholders, keeping the index 0 and 1 layout.
                                gmvm.MemberDetails = arg.Members;
                                this.ShowFloatingInfo(TryFindResource("ResMembersAdded").ToString());
                            });
                        }

                    };
                    f.ShowDialog();
                }
                else if (s.Uid == "delete")
                {
                    // The delete dialog works on a copy of the current list, with the group ID
                    // passed in its Uid.
                    MembersManagement mm = new MembersManagement(true, MemberType.Member, gmvm.MemberDetails.ToList(), CommandType.Delete, false, false);
                    mm.Owner = Window.GetWindow(this);
                    mm.Uid = this.groupID;
                    mm.GroupName = TryFindResource("ResSeletMembersToRemove").ToString();
                    mm.ReturnAttendees += (object s1, MembersManagement.ReturnAttendeesArgs arg) =>
                    {
                        // Updates the cached group straight from the dialog's result, with no
                        // service call here, dropping the two placeholders.
                        ContactsViewModel.Instance.GroupInfos.FirstOrDefault(g => g.ID.Equals(groupID)).Members = arg.Attendees.Skip(2).Select(m =>
                        {
                            return new GroupMember()
                            {
                                MemberID = m.ID,
                                GroupId = this.groupID

                            };
                        }).ToList();


                        ContactsViewModel.Instance.GroupInfos.FirstOrDefault(g => g.ID.Equals(groupID)).MemberCount = (arg.Attendees.Count - 2).ToString();
                        gmvm.MemberDetails = arg.Attendees;
                    };
                    mm.ShowDialog();
                }
                else
                {
                    // Any other Uid is a member ID; that member's details open in a modal name
                    // card.
                    NameCardView cardView = new NameCardView(gmvm.MemberDetails.FirstOrDefault(c => c.ID.Equals(s.Uid)));
                    cardView.Owner = Window.GetWindow(this);
                    cardView.ShowDialog();

                }
            }

        }

        /// <summary>
        /// 显示浮动提示框
        /// </summary>
        private void ShowFloatingInfo(string info)
        {
            FloatingInfo floatingInfo = new FloatingInfo(info);
            floatingInfo.Show();
        }

        private void TxtEditName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (isEdit)
            {
                ChangeGroupName();
            }
        }

        private void TxtEditName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (isEdit)
                {
                    ChangeGroupName();
                }
            }

        }

        /// <summary>
        /// The first click enters edit mode, filling the text box with the current title; a click
        /// while editing commits.
        /// </summary>
        private void EditName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.txtEditName.Focus();
            if (!isEdit)
            {
                txtTitle.Visibility = Visibility.Collapsed;
                borderEditName.Visibility = Visibility.Visible;
                txtEditName.Text = txtTitle.Text;
                isEdit = !isEdit;

            }
            else
            {
                ChangeGroupName();
            }
        }

        /// <summary>
        /// 修改组名
        /// </summary>
        public void ChangeGroupName()
        {
            if (isEdit)
            {
                // An empty name is replaced by the current title, after which the length check and
                // rename still run with that title.
                if (string.IsNullOrEmpty(txtEditName.Text.Trim()))
                {
                    InfoBox.Show(this.TryFindResource("ResNameEmpty").ToString(), "", MessageBoxButton.OK);
                    txtEditName.Text = txtTitle.Text;
                }
                // UTF-16 gives two bytes per character here, so the 60-byte cap allows 30
                // characters: a 31-character name is 62 bytes and is rejected.
                byte[] bytes = Encoding.Unicode.GetBytes(txtEditName.Text.Trim());
                if (bytes.Length > 60)
                {
                    InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                    txtEditName.Text = txtTitle.Text;
                    // Clears isEdit so later focus loss or Enter does not commit again, while the
                    // text box stays visible; the next edit-icon click re-enters edit mode.
                    isEdit = !isEdit;
                }
                else
                    gmvm.RenameGroupAsync(groupID, txtEditName.Text, ok =>
                    {
                        // Runs when the rename call returns: it restores the title view with the
                        // new text and updates the cached group name if one is found, ignoring any
                        // exception from that lookup.
                        borderEditName.Visibility = Visibility.Collapsed;
                        txtTitle.Visibility = Visibility.Visible;
                        txtTitle.Text = this.txtEditName.Text;
                        try
                        {
                            GroupInfo dmGroup = ContactsViewModel.Instance.GroupInfos.FirstOrDefault(g => g.ID.Equals(groupID));
                            if (dmGroup != null)
                            {
                                dmGroup.GroupName = this.txtEditName.Text;
                            }
                        }
                        catch
                        {

                        }
                        // Editing ends here or after a rejected length.
                        isEdit = false;

                    });
            }
        }
    }

}
