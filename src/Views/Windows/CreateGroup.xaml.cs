/*
 * Lets the user pick members for a new group from a contact list, a group tree and a panel of
 * chosen people, then asks the shared ContactsViewModel to create the group. The chosen people
 * live in cvm.SelectContacts, matched by ID. Each click handler updates that collection, flips
 * every on-screen MemberItem with the same ID (remembered in memberItems, treeMemberItems and
 * contacts), then refreshes the count label. Loading the window resets the selection to the
 * current user and fills the tree from cached group data, with the company group put first when
 * there is one. Confirm checks the name and the member count before creating the group, then
 * raises Added and closes.
 */
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MeetingBar.Universals;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using MeetingBar.Models.MeetingModels;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// CreateGroup.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGroup : Window
    {
        // 视图模型
        ContactsViewModel cvm = null;
        // 会议成员
        Dictionary<string, MemberItem> memberItems = new Dictionary<string, MemberItem>();
        // 树的成员集合
        List<MemberItem> treeMemberItems = new List<MemberItem>();
        // 联系人集合
        List<MemberItem> contacts = new List<MemberItem>();
        // 组织机构返回的成员集合
        List<ContactDetail> companyMemberDetails = new List<ContactDetail>();
        // 群组人员上限
        int maxCount = 200;
        // 添加群组成员的事件
        public event EventHandler Added;
        
        /// <summary>
        /// All setup that needs the view model and named controls waits for the Loaded event rather
        /// than running in the constructor.
        /// </summary>
        public CreateGroup()
        {
            InitializeComponent();
            this.Loaded += CreateGroup_Loaded;
        }
        /// <summary>
        /// 已选联系人数量
        /// </summary>
        private int ContactCount
        {
            // The property is write-only, so it has no getter. Setting it to 3 gives the label the
            // resource text followed by "(3/200)", where 200 comes from maxCount.
            set
            {
                this.txtContactCount.Text = 
                    TryFindResource("ResSelectedContact").ToString() 
                    + "(" + value.ToString() 
                    + "/" + this.maxCount.ToString() + ")";
            }
        }
        /// <summary>
        /// 窗口初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateGroup_Loaded(object sender, RoutedEventArgs e)
        {
            // 关闭按钮
            var ws = new WinState();
            ws.Window = this;
            ws.IsExit = false;
            ws.CanResize = false;
            // The state control is told which window it belongs to, as a non-exiting,
            // non-resizable window, and is hosted in gridState.
            this.gridState.Children.Add(ws);
            
            // ContactsViewModel is a shared instance, so SelectContacts is replaced with a new
            // collection on each load. Without that, a selection left over from an earlier window
            // would carry over. The current user is added first, so the count starts at 1.
            cvm = ContactsViewModel.Instance;
            this.DataContext = cvm;
            // 已选联系人集合
            cvm.SelectContacts = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>();
            // 添加默认项
            cvm.SelectContacts.Add(new ContactDetail()
            {
                ID = GlobalData.UserDetailInfo.id,
                NickName = GlobalData.UserDetailInfo.realName,
                Mobile = GlobalData.UserDetailInfo.mobile,
                HeadImg = GlobalData.UserDetailInfo.headImg,
            });
            // 获取群组信息
            cvm.GetGroupDetailsFromCacheAsync(count =>
            {
                // The callback receives the number of cached groups. The tree gets an ItemsSource
                // only when that number is above zero.
                if (count > 0)
                {
                    // expGroup.Uid holds the group count as text. It is raised by one below when
                    // the company group is added.
                    this.expGroup.Uid = count.ToString();
                    // 添加默认集合
                    GroupInfo gi = new GroupInfo();
                    // The company group is only built when the user has a companyGroupId. Its
                    // members come from CompanyInfoViewModel.
                    if (!string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
                    {
                        gi.ID = GlobalData.UserDetailInfo.companyGroupId;
                        gi.GroupName = this.TryFindResource("ResCompanyMagt").ToString();
                        // 获取组织机构联系人
                        CompanyInfoViewModel.Instance.GetCustomizationMemberAsync(ok =>
                        {
                            if (ok)
                            {
                                // Inserting at index 0 puts the company group at the top of
                                // GroupDetails, ahead of the cached groups.
                                gi.Contacts = CompanyInfoViewModel.Instance.CustomMembers;
                                cvm.GroupDetails.Insert(0, gi);
                                // companyMemberDetails keeps a list copy of the company members.
                                // TreeMemberItem_SelectChanged falls back to it for IDs that
                                // cvm.MemberDetails does not hold.
                                this.expGroup.Uid = (count + 1).ToString();
                                // 组织联系人
                                companyMemberDetails = CompanyInfoViewModel.Instance.CustomMembers.ToList();
                            }
                        },null);
                    }
                    // This runs whether or not a company group exists. The company group is
                    // inserted into the same collection later, when its callback succeeds.
                    this.tvGroups.ItemsSource = cvm.GroupDetails;
                }
            });
            // 获取已选联系人的数量
            this.ContactCount = cvm.SelectContacts.Count;
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // 验证群组名称
            if (VerifyGroupName(this.txtGroupName.Text.Trim()))
            {
                // 群组至少三人
                if (cvm.SelectContacts.Count < 3)
                {
                    // The count includes the current user, so the user plus one contact (2) is
                    // rejected and the user plus two contacts (3) is accepted.
                    InfoBox.Show(TryFindResource("ResMustHaveTwoMembers").ToString(), "", MessageBoxButton.OK);
                    return;
                }
                // Sends the trimmed name and the selected IDs in selection order, with the current
                // user's ID first. If the call reports failure, the window stays open with its
                // selection intact.
                cvm.AddGroupAsync(this.txtGroupName.Text.Trim(), cvm.SelectContacts.Select(c => c.ID).ToList(), ok =>
                {
                    if (ok)
                    {
                        // Added is raised with null event args before the window closes, so
                        // listeners must not rely on e.
                        this.Added?.Invoke(this, null);
                        this.Close();
                    }
                });
            }
        }
        /// <summary>
        /// 验证群组名称
        /// </summary>
        /// <param name="txt"></param>
        private bool VerifyGroupName(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                InfoBox.Show(TryFindResource("ResGroupNameEmpty").ToString(), "", MessageBoxButton.OK);
                return false;
            }
            // Encoding.Unicode is UTF-16, which uses 2 bytes per ordinary character. The 60-byte
            // limit therefore allows 30 such characters: a 31-character name gives 62 bytes and is
            // rejected.
            byte[] nameByte = System.Text.Encoding.Unicode.GetBytes(txt);
            if (nameByte.Length > 60)
            {
                InfoBox.Show(TryFindResource("ResGroupNameLength").ToString(), "", MessageBoxButton.OK);  
                return false;
            }
            return true;
        }

        private void SetCount(int count)
        {
           
        }
        /// <summary>
        /// 通讯录列表成员点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemberItem_SelectChanged(object sender, EventArgs e)
        {
            // Handles clicks on contact-list items, whose Uid holds the contact ID. CanSelect
            // means the item is not chosen yet, so clicking it selects it; CanUnselect means it is
            // chosen, so clicking it deselects it.
            MemberItem mi = sender as MemberItem;
            if (mi.State == SelectState.CanSelect)
            {
                // The check is strict, so with 199 selected one more is allowed, reaching 200. At
                // 200 the limit message is shown instead.
                if (cvm.SelectContacts.Count < maxCount)
                {
                    // The ID check keeps a contact from being added twice. The detail added is
                    // looked up in cvm.ContactDetails by the same ID.
                    if (!cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(mi.Uid))))
                        cvm.SelectContacts.Add(cvm.ContactDetails.FirstOrDefault(cd => cd.ID.Equals(mi.Uid)));
                    mi.SetState(SelectState.CanUnselect);
                    // memberItems maps an ID to its contact-list item. SelectedItem_SelectChanged
                    // uses it to reset that item when the person is removed from the chosen panel.
                    if (!memberItems.ContainsKey(mi.Uid))
                    {
                        memberItems.Add(mi.Uid, mi);
                    }
                    // The same person can appear under several tree groups, so every tree item
                    // with this ID is set to match.
                    this.treeMemberItems.ForEach(m =>
                    {
                        if (m.Uid.Equals(mi.Uid))
                        {
                            m.SetState(SelectState.CanUnselect);
                        }
                    });
                    this.ContactCount = cvm.SelectContacts.Count;
                }
                else
                {
                    InfoBox.Show(TryFindResource("ResGroupCannotExceed").ToString()
                        + this.maxCount.ToString() 
                        + TryFindResource("ResMember").ToString(), "", MessageBoxButton.OK);
                }

            }
            else if (mi.State == SelectState.CanUnselect)
            {
                // Removal is by ID. Every tree item for this person is reset as well, and its
                // memberItems entry is dropped.
                cvm.SelectContacts.Remove(cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid)));
                mi.SetState(SelectState.CanSelect);
                if (memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Remove(mi.Uid);
                }
                this.treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });
                this.ContactCount = cvm.SelectContacts.Count;
            }
        }
        /// <summary>
        /// 树节点加载完成时，添加记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeMemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs as each tree item loads. The item is shown as selected if its ID is already
            // chosen, then registered so later clicks elsewhere can update it.
            MemberItem mi = sender as MemberItem;
            if (cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(s => s.ID.Equals(mi.Uid))))
            {
                mi.SetState(SelectState.CanUnselect);
            }
            this.treeMemberItems.Add(mi);
        }
        /// <summary>
        /// 树节点 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeMemberItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (mi.State == SelectState.CanSelect)
            {
                if (cvm.SelectContacts.Count < maxCount)
                {
                    if (!cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(mi.Uid))))
                    {
                        // The detail comes from cvm.MemberDetails first, then from the company
                        // member copy. If neither has the ID, SelectContacts stays unchanged.
                        ContactDetail cd = cvm.MemberDetails.FirstOrDefault(m => m.ID.Equals(mi.Uid));
                        // 从树获取的信息
                        if (this.companyMemberDetails != null && cd == null)
                        {
                            cd = this.companyMemberDetails.FirstOrDefault(m => m.ID.Equals(mi.Uid));
                        }
                        if (cd != null)
                        {
                            cvm.SelectContacts.Add(cd);
                        }
                    }
                    mi.SetState(SelectState.CanUnselect);
                    if (!memberItems.ContainsKey(mi.Uid))
                    {
                        memberItems.Add(mi.Uid, mi);
                    }
                    this.treeMemberItems.ForEach(m =>
                    {
                        // The same person may appear under several groups, so every tree item
                        // with this ID changes state along with it.
                        if (m.Uid.Equals(mi.Uid))
                        {
                            m.SetState(SelectState.CanUnselect);
                        }
                    });
                    // The contact-list items are gathered from lvContacts' children the first time
                    // a tree item is selected, and only while the list is still empty. Until then,
                    // tree clicks cannot update contact-list items.
                    if (this.contacts.Count == 0)
                    {
                        this.contacts = Utility.GetChildren<MemberItem>(this.lvContacts);
                    }
                    // Contains on the FirstOrDefault result acts as a test for whether any
                    // contact-list item has this ID.
                    if (this.contacts.Contains(this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                    {
                        this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanUnselect);
                    }
                    this.ContactCount = cvm.SelectContacts.Count;
                }
                else
                {
                    InfoBox.Show(TryFindResource("ResGroupCannotExceed").ToString()
                        + this.maxCount.ToString()
                        + TryFindResource("ResMember").ToString(), "", MessageBoxButton.OK);
                }
            }
            else if (mi.State == SelectState.CanUnselect)
            {
                cvm.SelectContacts.Remove(cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid)));
                mi.SetState(SelectState.CanSelect);
                if (memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Remove(mi.Uid);
                }
                this.treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });
                // If no tree item has been selected yet, contacts is still empty, and no
                // contact-list item is touched here.
                if (this.contacts.Contains(this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                {
                    this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanSelect);
                }
                this.ContactCount = cvm.SelectContacts.Count;
            }
        }

        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles items in the chosen-people panel. Only the CanDelete state acts: it removes the
        /// person by ID and resets the matching contact-list, tree and contacts items to CanSelect.
        /// </summary>
        private void SelectedItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;

            if (mi.State == SelectState.CanDelete)
            {
                cvm.SelectContacts.Remove(cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid)));
                if (memberItems.ContainsKey(mi.Uid))
                {
                    // The contact-list item for this ID is reset before its memberItems entry is
                    // dropped; after that it could no longer be found there.
                    memberItems[mi.Uid].SetState(SelectState.CanSelect);
                    memberItems.Remove(mi.Uid);
                }
                this.treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });
                if (this.contacts.Contains(this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                {
                    this.contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanSelect);
                }
                this.ContactCount = cvm.SelectContacts.Count;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down. The
                // empty catch drops that case.
                this.DragMove();
            }
            catch { }
        }

        /// <summary>
        /// Raises a new bubbling MouseWheel event with the same delta, using the ListView as its
        /// source.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            });

        }

        /// <summary>
        /// The same relay as for the list, done for the group TreeView.
        /// </summary>
        private void TvGroups_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as TreeView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            });
        }
    }
}
