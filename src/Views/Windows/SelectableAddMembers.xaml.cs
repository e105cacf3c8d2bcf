/*
 * A selection window for adding people from the contact list and from group trees. It returns the
 * picks through the ReturnMembers event when the user confirms. Loaded must run before any item
 * handler, because it builds ids and addMembers. Those two lists, selectedDetails,
 * cvm.SelectContacts and memberItems form shared state that every click handler updates together.
 * A CanSelect item is checked against company and size limits and then added. A CanUnselect item
 * is removed, and its state is mirrored onto every other item with the same Uid. An item marked
 * Selected belongs to an existing member and only shows a notice.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MeetingBar.Universals;
using System.Collections.ObjectModel;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// SelectableAddMembers.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableAddMembers : Window
    {
        /// <summary>
        /// The shared ContactsViewModel instance, set in Loaded; its SelectContacts collection is
        /// replaced on every load.
        /// </summary>
        private ContactsViewModel cvm = null;

        #region  成员

        /// <summary>
        /// Items the user switched to CanUnselect, keyed by Uid, so removal from the selected strip
        /// can reset the originating item.
        /// </summary>
        private Dictionary<string, MemberItem> memberItems = new Dictionary<string, MemberItem>();
        /// <summary>
        /// Every group tree item registered on load; one person can appear under several groups, so
        /// updates match all entries by Uid.
        /// </summary>
        private List<MemberItem> treeMemberItems = new List<MemberItem>();
        /// <summary>
        /// Contact list items, read from lvContacts only while this list is empty, when a tree or
        /// strip action must mirror a state.
        /// </summary>
        private List<MemberItem> contacts = new List<MemberItem>();

        // 选中的成员ID
        private List<ContactDetail> selectedDetails = new List<ContactDetail>();

        // 已有的企业成员ID
        private List<ContactDetail> companyMemberDetails = new List<ContactDetail>();
        /// <summary>
        /// IDs counted against the size limits: members passed in plus members added here; built in
        /// Loaded from selectedDetails.
        /// </summary>
        private List<string> ids = null;
        /// <summary>
        /// Only the IDs added during this session; confirming raises the event only when this list
        /// is not empty.
        /// </summary>
        private List<string> addMembers = null;

        /// <summary>
        /// When true, items whose CompanyID is non-empty are refused.
        /// </summary>
        private bool isCompany = false;
        /// <summary>
        /// When false, at most 5 IDs are allowed; when true, maxCount applies.
        /// </summary>
        private bool isPaid = false;
        /// <summary>
        /// When true, maxCount is not enforced for paid selections.
        /// </summary>
        private bool isGroup = false;

        /// <summary>
        /// Stays 0 with the parameterless constructor; that constructor also leaves isPaid false,
        /// so the 5-member cap applies instead.
        /// </summary>
        private int maxCount = 0;
        #endregion

        /// <summary>
        /// Raised by BtnConfirm_Click with a null sender.
        /// </summary>
        public event EventHandler<ReturnMembersArgs> ReturnMembers;

        /// <summary>
        /// Members carries all of selectedDetails, including members passed in; AddMembers carries
        /// only this session's new IDs.
        /// </summary>
        public class ReturnMembersArgs : EventArgs
        {
            public ObservableCollection<ContactDetail> Members { get; set; }
            public List<string> AddMembers { get; set; } = null;
        }

        #region 构造函数

        public SelectableAddMembers()
        {
            InitializeComponent();
            this.Loaded += SelectableAddMembers_Loaded;
        }

        /// <summary>
        /// 创建会议 && 呼叫设备
        /// </summary>
        public SelectableAddMembers(bool paid, List<ContactDetail> cds = null,
            int scale = 200, bool isCompany = false, bool isGroup = false)
        {
            InitializeComponent();
            this.isPaid = paid;
            this.isGroup = isGroup;
            // A null list becomes empty; a given list is stored by reference, so adds and removals
            // made here also change the caller's list.
            this.selectedDetails = cds ?? new List<ContactDetail>();
            this.maxCount = scale;
            this.isCompany = isCompany;
            this.Loaded += SelectableAddMembers_Loaded;

        }
        #endregion

        /// <summary>
        /// 加载数据
        /// </summary>
        private void SelectableAddMembers_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState
            {
                Window = this,
                IsExit = false,
                CanResize = false,
            };
            gridState.Children.Add(ws);

            //提取ID
            ids = selectedDetails.Select(d => d.ID).ToList();
            // List.Remove drops only the first "add" and first "delete" entry, so those IDs are
            // not counted against the limits.
            RemoveAddDelete();

            cvm = ContactsViewModel.Instance;
            this.DataContext = cvm;

            /****** 通讯录  *******/
            if (cvm.ContactDetails == null || cvm.ContactDetails.Count == 0)
            {
                // The count arrives in the callback and is stored as text in the expander's Uid;
                // until then Uid keeps its earlier value.
                cvm.GetContactsDetailAsync((count) => { this.expContacts.Uid = count.ToString(); });
            }
            else
            {
                this.expContacts.Uid = cvm.ContactDetails.Count.ToString();
            }

            // A fresh session starts with no new picks, while ids still holds the members passed
            // in.
            addMembers = new List<string>();
            cvm.SelectContacts = new ObservableCollection<ContactDetail>();

            /******  群或组 *******/

            //注：群数据模型中的号码属性有别于个人的，也许在服上以后要改成一致
            cvm.GetGroupDetailsFromCacheAsync((count) =>
            {
                // With no groups the tree gets no ItemsSource at all.
                if (count > 0)
                {
                    // 暂时不能这样取，如果获取的端口数据为0就ERROR了
                    this.expGroup.Uid = count.ToString();
                    GroupInfo gi = new GroupInfo();

                    // 企业【群】
                    if (!string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
                    {
                        // The company group is offered only when the window is not in company
                        // mode.
                        if (!this.isCompany)
                        {
                            gi.ID = GlobalData.UserDetailInfo.companyGroupId;
                            gi.GroupName = this.TryFindResource("ResCompanyMagt").ToString();//"企业管理";
                            // Only after a successful fetch is the group inserted at index 0 and
                            // the shown count raised by one, e.g. 3 groups show as 4.
                            CompanyInfoViewModel.Instance.GetCustomizationMemberAsync((ok) =>
                            {
                                if (ok)
                                {
                                    gi.Contacts = CompanyInfoViewModel.Instance.CustomMembers;
                                    cvm.GroupDetails.Insert(0, gi);
                                    this.expGroup.Uid = (count + 1).ToString();

                                    //已添加的人替换成这个数据
                                    this.companyMemberDetails = CompanyInfoViewModel.Instance.CustomMembers.ToList();
                                }
                            });
                        }
                    }
                    this.tvGroups.ItemsSource = cvm.GroupDetails;
                }
            });
        }

        /// <summary>
        /// Harmless on a null or empty ids list.
        /// </summary>
        public void RemoveAddDelete()
        {
            if (ids != null && ids.Count > 0)
            {
                ids.Remove("add");
                ids.Remove("delete");
            }
        }

        #region 主窗口

        /// <summary>
        /// 关闭唤出窗口
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // When anything was added, selectedDetails is cleared entirely, including members
            // passed in through the constructor, before the window closes without raising the
            // event.
            if (addMembers.Count > 0)
            {
                selectedDetails.Clear();
                addMembers.Clear();
            }
            Close();
        }

        /// <summary>
        /// 确认事件
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // With no new additions the window just closes and callers receive nothing.
            if (addMembers.Count > 0)
            {
                // param => null
                ReturnMembers?.Invoke(null, new ReturnMembersArgs { Members = new ObservableCollection<ContactDetail>(this.selectedDetails), AddMembers = addMembers });
            }
            Close();
        }
        /// <summary>
        /// 设置Title处的数量
        /// </summary>
        private void SetCount(int count)
        { }
        #endregion

        #region 成员选择

        /// <summary>
        /// 成员选择事件
        /// </summary>
        private void MemberItem_SelectChanged(object sender, EventArgs e)
        {
            // Handles clicks on items in the contact list.
            MemberItem mi = sender as MemberItem;

            // 转为可取消状态
            if (mi.State == SelectState.CanSelect)
            {
                // In company mode a person with any CompanyID is refused.
                if (isCompany)
                {
                    if (!string.IsNullOrEmpty(mi.CompanyID))
                    {
                        InfoBox.Show(this.TryFindResource("ResFriendCannotAdded").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }
                // Unpaid: 4 existing plus 1 new gives ids.Count 5, so the next click is refused.
                // Paid: with the default scale of 200, the click after the 200th ID is refused
                // unless isGroup is set.
                if (!isPaid)
                {
                    if (ids.Count >= 5)
                    {
                        InfoBox.Show(this.TryFindResource("ResSupports5").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    // isGroup ? = 9999(无限制) : 200  ,暂时在这里做动态判断
                    if (ids.Count >= maxCount && !isGroup)
                    {
                        InfoBox.Show(this.TryFindResource("ResExceedRoomSizeMsg").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }

                // Contains on FirstOrDefault is true only when a selected contact with this ID
                // exists, which keeps the lists free of duplicates.
                if (!cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(mi.Uid))))
                {
                    // The contact list looks the person up in ContactDetails, while the tree
                    // handler uses MemberDetails.
                    ContactDetail cd = cvm.ContactDetails.FirstOrDefault(cd1 => cd1.ID.Equals(mi.Uid));
                    cvm.SelectContacts.Add(cd);
                    this.selectedDetails.Add(cd);
                    this.addMembers.Add(mi.Uid);
                    ids.Add(mi.Uid);
                }

                // 继续设置状态
                mi.SetState(SelectState.CanUnselect);
                if (!memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Add(mi.Uid, mi);
                }

                // Mirrors the new state onto every tree item for the same person.
                treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanUnselect);
                    }
                });

            }

            // 取消状态
            else if (mi.State == SelectState.CanUnselect)
            {
                // Reverses every list update made on selection, then resets this item and its tree
                // copies.
                ContactDetail model = cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid));
                cvm.SelectContacts.Remove(model);
                selectedDetails.Remove(model);
                this.addMembers.Remove(mi.Uid);
                ids.Remove(mi.Uid);

                mi.SetState(SelectState.CanSelect);
                if (memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Remove(mi.Uid);
                }

                treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });
            }
            else if (mi.State == SelectState.Selected)
            {
                // A Selected item is an existing member and cannot be toggled.
                FloatingInfo f = new FloatingInfo(this.TryFindResource("ResMemberAdded").ToString());
                f.Show();
            }
        }

        /// <summary>
        /// Existing members show as Selected. An item picked in this session, for example in a
        /// group collapsed and reopened, shows CanUnselect instead, because the second check
        /// overrides the first.
        /// </summary>
        private void TreeMemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (ids.Contains(mi.Uid))
            {
                mi.SetState(SelectState.Selected);
            }
            if (cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(mi.Uid))))
            {
                mi.SetState(SelectState.CanUnselect);
            }
            treeMemberItems.Add(mi);
        }

        /// <summary>
        /// Handles clicks in the group tree. It works like MemberItem_SelectChanged, but it also
        /// mirrors state onto contact list items.
        /// </summary>
        private void TreeMemberItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;

            // 转为可取消状态
            if (mi.State == SelectState.CanSelect)
            {
                if (isCompany)
                {
                    if (!string.IsNullOrEmpty(mi.CompanyID))
                    {
                        InfoBox.Show(this.TryFindResource("ResFriendCannotAdded").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }
                if (!isPaid)
                {
                    if (ids.Count >= 5)
                    {
                        InfoBox.Show(this.TryFindResource("ResSupports5").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    if (ids.Count >= maxCount && !isGroup)
                    {
                        InfoBox.Show(this.TryFindResource("ResExceedRoomSizeMsg").ToString(), "", MessageBoxButton.OK);
                        return;
                    }
                }

                if (!cvm.SelectContacts.Contains(cvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(mi.Uid))))
                {
                    ContactDetail cd = this.cvm.MemberDetails.FirstOrDefault(cd1 => cd1.ID.Equals(mi.Uid));

                    // 被添加成员的显示问题
                    if (this.companyMemberDetails != null)
                    {
                        // Company members inserted in Loaded are not in MemberDetails, so they are
                        // found here.
                        if (cd == null) cd = this.companyMemberDetails.FirstOrDefault(cd1 => cd1.ID.Equals(mi.Uid));
                    }
                    // When neither source knows the ID, nothing is recorded, though the item still
                    // switches to CanUnselect below.
                    if (cd != null)
                    {
                        cvm.SelectContacts.Add(cd);
                        this.selectedDetails.Add(cd);
                        this.addMembers.Add(mi.Uid);
                        ids.Add(mi.Uid);
                    }
                }

                // 继续设置状态
                mi.SetState(SelectState.CanUnselect);
                if (!memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Add(mi.Uid, mi);
                }

                treeMemberItems.ForEach(m =>
                {
                    // The same person may appear under several groups, so every tree item with
                    // this ID is updated.
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanUnselect);
                    }
                });

                // The list is filled from lvContacts on first use only, so a contact item for this
                // person gets the same state.
                if (contacts.Count == 0) contacts = lvContacts.GetChildren<MemberItem>();
                if (contacts.Contains(contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                {
                    contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanUnselect);
                }
            }

            // 取消状态
            else if (mi.State == SelectState.CanUnselect)
            {
                // Reverses the selection and resets the item, its tree copies and its contact list
                // copy.
                ContactDetail model = cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid));
                cvm.SelectContacts.Remove(model);
                selectedDetails.Remove(model);

                mi.SetState(SelectState.CanSelect);
                this.addMembers.Remove(mi.Uid);
                ids.Remove(mi.Uid);

                if (memberItems.ContainsKey(mi.Uid))
                {
                    memberItems.Remove(mi.Uid);
                }

                treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });

                if (contacts.Count == 0) contacts = lvContacts.GetChildren<MemberItem>();
                if (contacts.Contains(contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                {
                    contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanSelect);
                }
            }
            else if (mi.State == SelectState.Selected)
            {
                FloatingInfo f = new FloatingInfo(this.TryFindResource("ResMemberAdded").ToString());
                f.Show();
            }
        }

        /// <summary>
        /// Contact list items only get the Selected mark for existing members; earlier picks are
        /// not restored here.
        /// </summary>
        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            if (ids.Contains(mi.Uid))
            {
                mi.SetState(SelectState.Selected);
            }
        }

        /// <summary>
        /// Handles the "-" button on items in the selected strip, which are in CanDelete state.
        /// </summary>
        private void SelectedItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;

            // "-" 快捷删除已选，本为取消状态
            if (mi.State == SelectState.CanDelete)
            {
                ContactDetail model = cvm.SelectContacts.FirstOrDefault(sc => sc.ID.Equals(mi.Uid));
                cvm.SelectContacts.Remove(model);
                selectedDetails.Remove(model);
                this.addMembers.Remove(mi.Uid);

                if (memberItems.ContainsKey(mi.Uid))
                {
                    // The originating item is reset before its entry is dropped. ids loses the ID
                    // only when the pick was tracked in memberItems.
                    memberItems[mi.Uid].SetState(SelectState.CanSelect);
                    memberItems.Remove(mi.Uid);
                    ids.Remove(mi.Uid);
                }

                treeMemberItems.ForEach(m =>
                {
                    if (m.Uid.Equals(mi.Uid))
                    {
                        m.SetState(SelectState.CanSelect);
                    }
                });

                // The contacts list may still be empty if no tree click has filled it; then no
                // contact item is reset here.
                if (contacts.Contains(contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid))))
                {
                    contacts.FirstOrDefault(c => c.Uid.Equals(mi.Uid)).SetState(SelectState.CanSelect);
                }
            }
        }
        #endregion

        #region 界面

        //窗口拖动
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left mouse button is not pressed; any exception is
            // swallowed.
            try
            {
                DragMove();
            }
            catch { }
        }

        /// <summary>
        /// 解决滚动卡的问题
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
        /// Re-raises the wheel input as a MouseWheel event from the tree itself, with the tree as
        /// source.
        /// </summary>
        private void TvGroups_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as TreeView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            });
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            // Refreshing the view reruns CollectionViewSource_Filter for every contact.
            CollectionViewSource contactDetailsData = (CollectionViewSource)FindResource("ContactDetailsData");
            if (contactDetailsData != null)
            {
                contactDetailsData.View.Refresh();
            }
            lvContacts.UpdateLayout();
        }

        /// <summary>
        /// An empty search accepts all contacts. Otherwise a case-sensitive nickname or mobile
        /// substring matches, or a GroupTag equal to the upper-cased text, e.g. "w" matches tag
        /// "W".
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            string filter = Search.Txt;
            if (e.Item is ContactDetail model)
            {
                if (string.IsNullOrEmpty(filter))
                    e.Accepted = true;
                else
                {
                    e.Accepted = model.NickName.Contains(filter) ||
                        model.GroupTag.Equals(filter.ToUpper()) ||
                        model.Mobile.Contains(filter);
                }
            }
        }
        #endregion
    }
}
