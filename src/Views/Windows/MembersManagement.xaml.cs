/*
 * Lets the user pick contacts to add to, or remove from, a group or attendee list. Picks are
 * tracked in the view model's SelectContacts and TempContacts. When a starting member list is
 * passed in, picks are also tracked as ID lists of additions and deletions relative to that list.
 * The constructor fixes the mode, and Loaded builds the view model, groups the contacts by
 * GroupTag and seeds the selection. The row handlers toggle picks and keep the collections and ID
 * lists in step. On confirm, BtnConfirm_Click either sends the changes through the view model or
 * hands them back through ReturnAttendees.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using MeetingBar.Views.CustomControls;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// MembersManagement.xaml 的交互逻辑
    /// </summary>
    public partial class MembersManagement : Window
    {
        /// <summary>
        /// When true, picking a contact whose CompanyGroupID is non-empty is refused with a
        /// message.
        /// </summary>
        private bool isCompany = false;
        private MembersManagementViewModel mmvm = null;
        private List<ContactDetail> details = null;
        private List<ContactDetail> tempDetails = null;
        /// <summary>
        /// Both ID lists are created only when a starting list is passed; otherwise they stay null,
        /// which is why their uses are guarded by details != null or sit inside Delete-mode
        /// branches.
        /// </summary>
        private List<string> addMembers = null;
        private List<string> deleteMembers = null;
        /// <summary>
        /// mt and ct keep these defaults unless a starting list is passed, so Delete mode always
        /// implies details is non-null.
        /// </summary>
        private MemberType mt = MemberType.Attendee;
        private CommandType ct = CommandType.Add;
        //记录已添加且不被标记删除的会员
        private Dictionary<string, MemberItem> memberItems = new Dictionary<string, MemberItem>();

        /// <summary>
        /// Only read by the five-person cap in MemberItem_SelectChanged.
        /// </summary>
        bool isPaid = false;//Pro专业版
        bool isAuth = false;//是否会议的创建者

        /// <summary>
        /// The mt and comm arguments and the Delete-mode title change take effect only when details
        /// is non-null.
        /// </summary>
        public MembersManagement(bool paid, MemberType mt = MemberType.Attendee, List<ContactDetail> details = null, CommandType comm = CommandType.Add, bool isCompany = false, bool isAuth = false)
        {
            InitializeComponent();
            this.isPaid = paid;
            this.isCompany = isCompany;
            this.isAuth = isAuth;
            if (details !=null)
            {
                this.mt = mt;
                this.ct = comm;
                this.details = details;
                // tempDetails refers to the same list object as details and is used below to test
                // whether an ID was a starting member.
                this.tempDetails = details;
                addMembers = new List<string>();
                deleteMembers = new List<string>();
                // In Delete mode a caller that is not the creator gets a different title.
                if (comm == CommandType.Delete)
                    if(!isAuth) this.txtTitle1.Text = "移除成员";
            }
            this.Loaded += MembersManagement_Loaded;
        }

        /// <summary>
        /// Write-only; a null or empty name leaves the current title unchanged.
        /// </summary>
        public string GroupName
        {
            set
            {
                if (!string.IsNullOrEmpty( value))
                    this.txtTitle.Text = value;
            }
        }

        /// <summary>
        /// Adds the title-bar control, creates the view model, and starts loading contacts; the
        /// GroupTag grouping is applied inside the load callback, on the default view of whatever
        /// lvContacts is showing then.
        /// </summary>
        private void MembersManagement_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState();
            ws.Window = this;
            ws.IsExit = false;
            ws.CanResize = false;
            ws.SetCloseColor();
            this.gridState.Children.Add(ws);

            mmvm = new MembersManagementViewModel();
            this.DataContext = mmvm;
            mmvm.GetContactDetails(()=> {
                ICollectionView viewItems = CollectionViewSource.GetDefaultView(this.lvContacts.ItemsSource);
                viewItems.GroupDescriptions.Add(new PropertyGroupDescription("GroupTag"));
            });

            // A non-empty starting list becomes the initial selection; otherwise the current user
            // is added to the selection.
            if (details !=null && details.Count>0)
            {
                mmvm.SelectContacts = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>(details);
            }
            else
            {
                mmvm.SelectContacts.Add(new ContactDetail
                {
                    ID = MeetingBar.Universals.GlobalData.UserDetailInfo.id,
                    NickName = MeetingBar.Universals.GlobalData.UserDetailInfo.realName,
                    Mobile = MeetingBar.Universals.GlobalData.UserDetailInfo.mobile,
                    HeadImg = MeetingBar.Universals.GlobalData.UserDetailInfo.headImg
                });
            }
            // In Member mode the attendee list shows TempContacts, cleared first so it holds only
            // picks made in this window.
            if (mt == MemberType.Member)
            {
                this.lvAttendees.ItemsSource = mmvm.TempContacts;
                mmvm.TempContacts.Clear();
            }
            // Delete mode lists only the starting members instead of all contacts and hides
            // search.
            if (ct == CommandType.Delete)
            {
                if (this.isAuth)
                {
                    lvContacts.ItemsSource = details;
                    this.Search.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Callers that are not the creator see the starting list without its first two
                    // entries, and the confirm button is restyled with the remove style, text and
                    // width.
                    lvContacts.ItemsSource = details.Skip(2);
                    this.Search.Visibility = Visibility.Collapsed;
                    btnConfirm.Style = this.TryFindResource("LoginOutButtonStyle") as Style;
                    btnConfirm.Content = this.TryFindResource("ResRemoveMembers").ToString();
                    btnConfirm.Width = 72;
                }
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            if (mmvm != null)
            {
                // Replacing ItemsSource swaps the whole list for the matches on each text change.
                lvContacts.ItemsSource = mmvm.SearchContacts(e.SearchText);//满足匹配条件的值
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not down, so that exception is
                // swallowed.
                this.DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Raises a copy of the wheel event as MouseWheel on the ListView itself, with the same
        /// delta and timestamp.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            });
        }

        /// <summary>
        /// With a starting list, a view model and a Uid, deletions go first and additions only
        /// after the deletion callback reports success; if it reports failure, no additions are
        /// sent and the window stays open. Otherwise nothing is sent and the ID lists are returned
        /// to the caller.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (this.details != null && mmvm != null && !string.IsNullOrEmpty( this.Uid))
            {
                if (deleteMembers.Count > 0)
                {
                    mmvm.DeleteGroupMembersAsync(this.Uid, deleteMembers, (isDeleted) =>
                    {
                        ShowFloatingInfo("成员移除成功！");
                        if (isDeleted)
                        {
                            if (addMembers.Count > 0)
                                mmvm.AddGroupMembersAsync(this.Uid, addMembers, (isAdded) =>
                                {
                                    ShowFloatingInfo("成员添加成功！");
                                    this.ReturnAttendees?.Invoke(this, new ReturnAttendeesArgs()
                                    {
                                        Attendees = mmvm.SelectContacts
                                    });
                                    this.Close();
                                });
                            else
                            {
                                this.ReturnAttendees?.Invoke(this, new ReturnAttendeesArgs()
                                {
                                    Attendees = mmvm.SelectContacts
                                });
                                this.Close();
                            }
                        }
                    });
                }
                else
                {
                    // With only additions pending the same event is raised after they finish; with
                    // nothing pending the window closes without raising ReturnAttendees.
                    if (addMembers.Count > 0)
                        mmvm.AddGroupMembersAsync(this.Uid, addMembers, (isAdded) =>
                        {
                            this.ReturnAttendees?.Invoke(this, new ReturnAttendeesArgs()
                            {
                                Attendees = mmvm.SelectContacts
                            });
                            ShowFloatingInfo("成员添加成功！");
                            Close();
                        });
                    else
                        Close();
                }
            }
            else
            {
                // AddMembers and DeleteMembers are null here unless a starting list was passed.
                this.ReturnAttendees?.Invoke(this, new ReturnAttendeesArgs()
                {
                    Attendees = mmvm.SelectContacts,
                    AddMembers = addMembers,
                    DeleteMembers=deleteMembers
                });
                this.Close();
            }
        }

        private void ShowFloatingInfo(string info)
        {
            FloatingInfo fi = new FloatingInfo(info);
            fi.Show();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles a click on a contact-list row according to its state: CanSelect picks it,
        /// CanUnselect undoes a pick, and Selected, a starting member, only shows a notice.
        /// </summary>
        private void MemberItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;

            if (mi.State == SelectState.CanSelect)
            {
                if (this.isCompany)
                {
                    string compName = string.Empty;
                    try
                    {
                        // An unknown ID makes FirstOrDefault return null; the exception from
                        // reading CompanyGroupID on it is swallowed, compName stays empty, and the
                        // pick goes ahead.
                        compName = mmvm.ContactDetails.FirstOrDefault((d) => d.ID.Equals(mi.Uid)).CompanyGroupID;
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(compName))
                    {
                        InfoBox.Show(this.TryFindResource("ResFriendCannotAdded").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }

                // The five-person cap applies only to additions in unpaid Member mode and counts
                // everything in SelectContacts, including preloaded members or the current user.
                // For example, the owner plus four picks gives Count 5, so a sixth pick is refused.
                // A Delete-mode pick removes a member, so the cap does not refuse it.
                if (!isPaid && mt == MemberType.Member && ct != CommandType.Delete && mmvm.SelectContacts.Count >= 5)
                {
                    InfoBox.Show(this.TryFindResource("ResSupports5").ToString(), "", MessageBoxButton.OK);
                    return;
                }

                // The Contains/FirstOrDefault pair is true only when a selected contact already
                // has this ID, so a contact is never added twice. A starting member is not queued
                // as an addition, and re-picking an ID queued for deletion cancels that deletion.
                if (ct!=CommandType.Delete && !mmvm.SelectContacts.Contains(mmvm.SelectContacts.FirstOrDefault((cd) => { return cd.ID.Equals(mi.Uid); })))
                {
                    ContactDetail cl = mmvm.ContactDetails.FirstOrDefault((cd) => { return cd.ID.Equals(mi.Uid); });
                    mmvm.SelectContacts.Add(cl);
                    mmvm.TempContacts.Add(cl);
                    if (details != null && !addMembers.Contains(mi.Uid)
                        && !tempDetails.Contains(tempDetails.FirstOrDefault((d) => d.ID.Equals(mi.Uid))))
                    {
                        addMembers.Add(mi.Uid);
                    }
                    if (details != null && deleteMembers.Contains(mi.Uid))
                    {
                        deleteMembers.Remove(mi.Uid);
                    }
                }
                else if (ct == CommandType.Delete)
                {
                    // In Delete mode a pick moves the starting member out of the selection into
                    // TempContacts and queues its ID for deletion.
                    var cl = details.FirstOrDefault((cd) => { return cd.ID.Equals(mi.Uid); });
                    mmvm.SelectContacts.Remove(cl);
                    mmvm.TempContacts.Add(cl);
                    if (!deleteMembers.Contains(mi.Uid))
                    {
                        deleteMembers.Add(mi.Uid);
                    }
                }
                // The row is kept in memberItems so a later removal from the selected list can
                // reset it.
                mi.SetState(SelectState.CanUnselect);

                //记录参会者
                if (!this.memberItems.ContainsKey(mi.Uid))
                    this.memberItems.Add(mi.Uid, mi);
            }
            else if (mi.State == SelectState.CanUnselect)
            {
                // Undoing a Delete-mode pick moves the contact from TempContacts back into the
                // selection and drops its queued deletion.
                if (ct == CommandType.Delete)
                {
                    var cl = mmvm.TempContacts.FirstOrDefault((cd) => { return cd.ID.Equals(mi.Uid); });
                    mmvm.TempContacts.Remove(cl);
                    mmvm.SelectContacts.Add(cl);
                    if (deleteMembers.Contains(mi.Uid))
                    {
                        deleteMembers.Remove(mi.Uid);
                    }
                }
                else
                {
                    // Otherwise the contact leaves both collections, and the ID lists change only
                    // when the row was recorded: a pending addition is dropped and a starting
                    // member is queued for deletion.
                    var cl = mmvm.SelectContacts.FirstOrDefault((sc) => { return sc.ID.Equals(mi.Uid); });
                    mmvm.SelectContacts.Remove(cl);
                    mmvm.TempContacts.Remove(cl);

                    if (this.memberItems.ContainsKey(mi.Uid))
                    {
                        this.memberItems.Remove(mi.Uid);
                        if (details != null && addMembers.Contains(mi.Uid))
                        {
                            addMembers.Remove(mi.Uid);
                        }
                        if (details != null && !deleteMembers.Contains(mi.Uid)
                            && tempDetails.Contains(tempDetails.FirstOrDefault((d) => d.ID.Equals(mi.Uid))))
                        {
                            deleteMembers.Add(mi.Uid);
                        }
                    }
                }
                mi.SetState(SelectState.CanSelect);
            }
            else if (mi.State == SelectState.Selected)
            {
                FloatingInfo fi = new FloatingInfo(this.TryFindResource("ResMemberAdded").ToString());
                fi.Show();
            }
        }

        /// <summary>
        /// Handles the remove action on an entry in the selected list, which reacts only in state
        /// CanDelete; it mirrors the CanUnselect branch above and also resets the matching
        /// contact-list row to CanSelect.
        /// </summary>
        private void SelectedItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (mi.State == SelectState.CanDelete)
            {
                if (ct == CommandType.Delete)
                {
                    var cl = mmvm.TempContacts.FirstOrDefault((cd) => { return cd.ID.Equals(mi.Uid); });
                    mmvm.TempContacts.Remove(cl);
                    mmvm.SelectContacts.Add(cl);
                    if (deleteMembers.Contains(mi.Uid))
                    {
                        deleteMembers.Remove(mi.Uid);
                    }
                    if (this.memberItems.ContainsKey(mi.Uid))
                    {
                        this.memberItems[mi.Uid].SetState(SelectState.CanSelect);
                        this.memberItems.Remove(mi.Uid);
                    }
                }
                else
                {
                    var cl = mmvm.SelectContacts.FirstOrDefault((sc) => { return sc.ID.Equals(mi.Uid); });
                    mmvm.SelectContacts.Remove(cl);
                    mmvm.TempContacts.Remove(cl);
                    if (this.memberItems.ContainsKey(mi.Uid))
                    {
                        this.memberItems[mi.Uid].SetState(SelectState.CanSelect);
                        this.memberItems.Remove(mi.Uid);
                    }
                    // Unlike the row handler, these ID-list updates run whether or not the row was
                    // recorded in memberItems.
                    if (details != null && addMembers.Contains(mi.Uid))
                    {
                        addMembers.Remove(mi.Uid);
                    }
                    if (details != null && !deleteMembers.Contains(mi.Uid)
                        && tempDetails.Contains(tempDetails.FirstOrDefault((d) => d.ID.Equals(mi.Uid))))
                    {
                        deleteMembers.Add(mi.Uid);
                    }
                }
            }
        }

        /// <summary>
        /// Raised just before the window closes on confirm, carrying the final selection and, on
        /// the path that sends nothing, the pending ID lists.
        /// </summary>
        public event EventHandler<ReturnAttendeesArgs> ReturnAttendees;

        /// <summary>
        /// 记录已添加且有效的会员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Acts only when a starting list exists and sets up each ID once. Outside Delete mode,
            // starting members show as Selected; every other row, and every row in Delete mode,
            // shows as CanSelect.
            if (details != null)
            {
                MemberItem mi = sender as MemberItem;
                if (!memberItems.ContainsKey(mi.Uid))
                {
                    if (ct != CommandType.Delete && details.Contains(details.FirstOrDefault((d) => d.ID.Equals(mi.Uid))))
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
        }

        /// <summary>
        /// AddMembers and DeleteMembers are set only on the confirm path that sends nothing to the
        /// server.
        /// </summary>
        public class ReturnAttendeesArgs : EventArgs
        {
            public System.Collections.ObjectModel.ObservableCollection<ContactDetail> Attendees { get; set; }
            public List<string> AddMembers = null;
            public List<string> DeleteMembers = null;
        }
    }
}
