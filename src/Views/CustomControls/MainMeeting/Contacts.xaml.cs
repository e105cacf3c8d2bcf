/*
 * Code-behind for a contacts panel. It loads personal contacts and groups through the shared
 * ContactsViewModel, shows a company workgroup entry when CompanyInfoViewModel reports membership,
 * and fills the host-supplied ContactCardContainer with a detail view of whatever the user picks.
 * Selection is tracked in two fields: contactTemp holds the checked contact and ciTemp holds the
 * highlighted group-style ContactItem, and the list and group selection handlers each clear the
 * other. After every load, add or delete, item counts are written as strings into the expanders'
 * Uid properties. Edit, delete, create and complaint actions call view-model methods
 * asynchronously and update the in-memory lists, GlobalData caches and the local database in their
 * callbacks.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// Contacts.xaml 的交互逻辑
    /// </summary>
    public partial class Contacts : UserControl
    {
        public Contacts()
        {
            InitializeComponent();
            // Data setup waits for Loaded, which runs Contacts_Loaded below.
            this.Loaded += Contacts_Loaded;
        }

        /// <summary>
        /// cvm and civm are singleton instances assigned in Contacts_Loaded, so every method that
        /// uses them assumes Loaded has already run.
        /// </summary>
        private ContactsViewModel cvm;
        private CompanyInfoViewModel civm;
        /// <summary>
        /// Created lazily by ViewContactCard and reused for every contact card, so NameCard
        /// handlers always act on the contact it currently holds.
        /// </summary>
        private ContactCardViewModel ccvm;
        /// <summary>
        /// Position in cvm.ContactDetails of the last contact picked in lvContacts; SetContactView
        /// reads it to choose which contact to show after a delete.
        /// </summary>
        private int contactIndex = 0;
        /// <summary>
        /// Assigned in ViewGroupMembers and handed to the GroupMembers view once its member details
        /// have loaded.
        /// </summary>
        private GroupMembersViewModel gmvm;

        private void Contacts_Loaded(object sender, RoutedEventArgs e)
        {
            civm = CompanyInfoViewModel.Instance;
            cvm = ContactsViewModel.Instance;

            // XAML bindings in this control resolve against the shared contacts view model.
            this.DataContext = cvm;
            // Passing true requests a fresh load at startup. GetCompanyGroup runs inside the
            // callback, so the company lookup starts only after contacts have arrived.
            cvm.RefreshContactsDetailAsync((count) =>
            {
                expContacts.Uid = count.ToString();
                GetCompanyGroup();
            }, true);
            // The callback collapses borderGroupHint whatever the count is.
            cvm.RefreshAllGroupInfoAsync((count) =>
            {
                expGroup.Uid = count.ToString();
                borderGroupHint.Visibility = Visibility.Collapsed;
            }, true);

            // When the user leaves the company, the workgroup entry is hidden and the group count
            // falls back to GroupInfos.Count, without the extra one that GetCompanyGroup adds for
            // the workgroup.
            civm.QuitCompanyGroup += (n1, flag) =>
            {
                gridCustomization.Visibility = Visibility.Collapsed;
                expGroup.Uid = cvm.GroupInfos.Count.ToString();
            };
        }

        public void RefreshContacts()
        {
            // The fetched versions are compared with the cached GlobalData.ContentVersionInfo. A
            // reload is requested only when a version differs, and the new version is stored first
            // so the next refresh will not reload again. For example, if the fetched
            // ContactVersion equals the cached one, the flag stays false.
            GeneralContentVersion.GetContentVersion((v) =>
            {
                bool isLoadNewContact = false;
                if (v.ContactVersion != GlobalData.ContentVersionInfo.ContactVersion)
                {
                    isLoadNewContact = true;
                    GlobalData.ContentVersionInfo.ContactVersion = v.ContactVersion;
                }
                // Both refreshes always run; the flag only decides whether new data is requested.
                cvm.RefreshContactsDetailAsync((count) =>
                {
                    expContacts.Uid = count.ToString();
                }, isLoadNewContact);

                bool isLoadNewGroup = false;
                if (v.GroupVersion != GlobalData.ContentVersionInfo.GroupVersion)
                {
                    isLoadNewGroup = true;
                    GlobalData.ContentVersionInfo.GroupVersion = v.GroupVersion;
                }
                // Unlike Contacts_Loaded, this callback writes no group count itself;
                // GetCompanyGroup sets expGroup.Uid.
                cvm.RefreshAllGroupInfoAsync((count) =>
                {
                    borderGroupHint.Visibility = Visibility.Collapsed;
                    GetCompanyGroup();
                }, isLoadNewGroup);
            });

            // These run at once, before the version callback returns.
            sv.ScrollToHome();
            expGroup.IsExpanded = false;
        }

        /// <summary>
        /// 获取企业工作组
        /// </summary>
        public void GetCompanyGroup()
        {
            // On success the workgroup entry is shown and its member count is put in
            // CustomizationGroup.Mobile. The group count then includes the workgroup: 3 GroupInfos
            // gives "4". On failure the count comes from lvGroups and the stored company group id
            // is cleared.
            civm.GetCustomizationMemberAsync((ok) =>
            {
                if (ok)
                {
                    gridCustomization.Visibility = Visibility.Visible;
                    if (civm.CustomMembers != null)
                    {
                        CustomizationGroup.Mobile = civm.CustomMembers.Count.ToString();
                        // Indexing [0] assumes CustomMembers has at least one element; ?. only
                        // covers a null element.
                        GlobalData.UserDetailInfo.companyGroupId = civm.CustomMembers[0]?.CompanyGroupID;

                        civm.GetCompanyInfoAsync(civm.CustomMembers[0]?.CompanyGroupID, (ci) =>
                        {
                            // The logo is replaced only when company info exists and has a
                            // non-empty LogoImage; otherwise the current logo stays.
                            if (ci != null && !string.IsNullOrEmpty(ci.LogoImage))
                            {
                                civm.SetLogo(ci.LogoImage);
                            }
                        });

                        if (cvm.GroupInfos != null)
                            expGroup.Uid = (cvm.GroupInfos.Count + 1).ToString();
                    }
                }
                else
                {
                    expGroup.Uid = lvGroups.Items.Count.ToString();
                    gridCustomization.Visibility = Visibility.Collapsed;
                    GlobalData.UserDetailInfo.companyGroupId = string.Empty;
                }
            }, null);
        }

        /// <summary>
        /// The wheel delta is copied into a new MouseWheel event raised from the ListView itself.
        /// Because MouseWheel bubbles, ancestors such as the outer ScrollViewer sv receive it.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var eventArg1 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = ListBox.MouseWheelEvent,
                Source = sender
            };

            (sender as ListView).RaiseEvent(eventArg1);
        }

        /// <summary>
        /// Set by the host. ViewContactCard and ViewGroupMembers do nothing while it is null, but
        /// ViewCompanyMembers and the delete callbacks use it directly.
        /// </summary>
        public Grid ContactCardContainer { get; set; }

        //联系人选中标记
        private ContactDetail contactTemp;
        /// <summary>
        /// The highlighted ContactItem in the group area, either a group row or the company
        /// workgroup entry.
        /// </summary>
        private ContactItem ciTemp;
        /// <summary>
        /// Selects and shows the first contact and scrolls to the top; it does nothing when the
        /// list is null or empty.
        /// </summary>
        public void SetSelect()
        {
            if (cvm.ContactDetails != null && cvm.ContactDetails.Count > 0)
            {
                ContactDetail cd = cvm.ContactDetails[0];
                ItemSelectStyle(cd);
                ViewContactCard(cd);
                sv.ScrollToHome();
            }
        }

        /// <summary>
        /// IsChecked is a string flag, "1" or "0". The previous contact is unchecked first, so
        /// through this method at most one contact is checked.
        /// </summary>
        private void ItemSelectStyle(ContactDetail cd)
        {
            if (contactTemp != null)
            {
                contactTemp.IsChecked = "0";
            }

            cd.IsChecked = "1";
            contactTemp = cd;
        }

        /// <summary>
        /// An existing card is reused only when the container holds exactly one NameCard. Otherwise
        /// the container is cleared and a new NameCard is built. Its handlers are attached once per
        /// card and read ccvm.ContactDetailInfo when the event fires, not the cd passed here.
        /// </summary>
        private void ViewContactCard(ContactDetail cd)
        {
            if (ContactCardContainer != null)
            {
                if (ccvm == null)
                {
                    ccvm = new ContactCardViewModel();
                }

                NameCard nc = null;
                if (ContactCardContainer.Children.Count == 1 && ContactCardContainer.Children[0] is NameCard)
                {
                    nc = ContactCardContainer.Children[0] as NameCard;
                }
                else
                {
                    ContactCardContainer.Children.Clear();
                    nc = new NameCard();

                    nc.EditName += (o, e) =>
                    {
                        // The rename goes to the server first. Only on success are the nickname,
                        // the pinyin first-letter tag, the local database row and the matching
                        // list item updated.
                        ccvm.UpdateContactAsync(ccvm.ContactDetailInfo.AreaCode, ccvm.ContactDetailInfo.Mobile, e.NewName, (ok) =>
                        {
                            if (ok)
                            {
                                //修改昵称字段
                                ccvm.ContactDetailInfo.NickName = e.NewName;

                                //更新本地数据库的联系人信息
                                string newTag = ContactsViewModel.GetFirstLetterByPinyin(e.NewName);
                                ccvm.UpdateContactFromDb(ccvm.ContactDetailInfo.ID, e.NewName, newTag);

                                ContactDetail cd1 = cvm.ContactDetails.Where(c => c.ID.Equals(ccvm.ContactDetailInfo.ID)).FirstOrDefault();
                                if (cd1 != null)
                                {
                                    cd1.NickName = e.NewName;
                                    cd1.GroupTag = newTag;
                                }
                                // A tag not seen before forces a rebuild. Rows are sorted by
                                // GroupTag, then by whether the tag is "#". The second OrderBy
                                // becomes the primary key, but LINQ ordering is stable, so the tag
                                // order is kept within each part. Tags "#", "B", "A" end up as A,
                                // B, #.
                                if (!string.IsNullOrEmpty(newTag) && !cvm.GroupTags.Contains(newTag))
                                {
                                    cvm.GroupTags.Add(newTag);
                                    cvm.ContactDetails = new ObservableCollection<ContactDetail>(cvm.ContactDetails.OrderBy(d => d.GroupTag).OrderBy(c => c.GroupTag.Equals("#")));
                                    var _view1 = CollectionViewSource.GetDefaultView(lvContacts.ItemsSource);
                                    _view1.GroupDescriptions.Add(new PropertyGroupDescription("GroupTag"));
                                }
                            }
                        });
                    };

                    nc.DeleteContact += (s, e) =>
                    {
                        // The prompt is the localized question followed by the displayed name in
                        // angle brackets.
                        var result = InfoBox.Show(this.TryFindResource("ResAreYouDeleteContact").ToString() + "<" + nc.txtName.Text + ">?", "", MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            ccvm.DeleteContactAsync(ccvm.ContactDetailInfo.AreaCode, ccvm.ContactDetailInfo.Mobile, (ok) =>
                            {
                                if (ok)
                                {
                                    // On success the contact is removed from the list, the
                                    // GlobalData.AllContactDetail cache and the local database.
                                    // The count is then taken from lvContacts, and SetContactView
                                    // picks the next contact to show.
                                    cvm.ContactDetails.Remove(ccvm.ContactDetailInfo);

                                    if (GlobalData.AllContactDetail.Keys.Contains(ccvm.ContactDetailInfo.ID))
                                    {
                                        GlobalData.AllContactDetail.Remove(ccvm.ContactDetailInfo.ID);
                                    }

                                    ccvm.DeleteContactFromDb(ccvm.ContactDetailInfo.ID);

                                    expContacts.Uid = (lvContacts.Items.Count).ToString();
                                    SetContactView();
                                }
                            });
                        }
                    };

                    ContactCardContainer.Children.Add(nc);
                }

                // GetContact looks up cd.ID in cvm.ContactDetails. The card's DataContext is set
                // afterwards.
                ccvm.GetContact(cd.ID, cvm.ContactDetails);
                nc.DataContext = ccvm;

                nc.SetAvatar(cd);
            }
        }

        /// <summary>
        /// Selecting a group clears any contact selection, unchecks the first group row and moves
        /// the highlight from the previous ContactItem to the sender. The sender's Uid is used as
        /// the group id.
        /// </summary>
        private void GroupItem_Selected(object sender, EventArgs e)
        {
            if (contactTemp != null)
            {
                contactTemp.IsChecked = "0";
                contactTemp = null;

                // A SelectedIndex of -1 gives a null SelectedValue, which
                // LvContacts_SelectionChanged ignores.
                lvContacts.SelectedIndex = -1;
            }

            if (lvGroups.Items.Count > 0)
            {
                GroupInfo gi = lvGroups.Items[0] as GroupInfo;
                gi.IsChecked = "0";
            }

            ContactItem ci = sender as ContactItem;
            if (ciTemp != null)
            {
                ciTemp.UnselectedBrush();
                ciTemp.IsChecked = "0";
            }

            ci.SelectedBrush();
            ci.IsChecked = "1";

            ciTemp = ci;

            ViewGroupMembers(ci.Uid, ci.ContactName);
        }

        /// <summary>
        /// The container's content is always replaced with a new GroupMembers view, whose
        /// MeetingCreated is forwarded through this control's event. Member details load
        /// asynchronously, so DataContext, gmvm and AddDelete are applied only in the callback.
        /// </summary>
        private void ViewGroupMembers(string id, string name)
        {
            if (ContactCardContainer != null)
            {
                ContactCardContainer.Children.Clear();

                gmvm = GroupMembersViewModel.Instance;

                GroupMembers gm = new GroupMembers(id);
                gm.MeetingCreated += (obj, arg) =>
                {
                    MeetingCreated?.Invoke(this, arg);
                };
                gm.GroupName = name;
                ContactCardContainer.Children.Add(gm);

                gmvm.GetGroupMembersDetail(id, cvm.GroupInfos.ToList(), cvm.ContactDetails, () =>
                {
                    gm.DataContext = gmvm;
                    gm.gmvm = gmvm;
                    gm.AddDelete();
                });

                // After the delete call the card is cleared and the group count is retaken from
                // lvGroups. The expander collapses when no groups remain.
                gm.DeleteGroup += (s, e) =>
                {
                    var result = InfoBox.Show(this.TryFindResource("ResAreYouDeleteGroup").ToString() + "<" + name + ">?", "", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        ContactsViewModel.Instance.DeleteGroupAsync(id, (ok) =>
                        {
                            ContactCardContainer.Children.Clear();
                            //刷新群组人数
                            expGroup.Uid = (lvGroups.Items.Count).ToString();

                            if (lvGroups.Items.Count == 0)
                            {
                                expGroup.IsExpanded = false;
                            }
                        });
                    }
                };
            }
        }

        /// <summary>
        /// Raised with this control as sender when a GroupMembers view reports a created meeting.
        /// </summary>
        public event EventHandler MeetingCreated;

        /// <summary>
        /// 添加群组
        /// </summary>
        private void BtnCreateGroup_Click(object sender, RoutedEventArgs e)
        {
            CreateGroup cg = new CreateGroup();
            cg.Owner = Window.GetWindow(this);
            cg.Added += (o, arg) =>
            {
                expGroup.Uid = (lvGroups.Items.Count).ToString();

                // When company members are loaded, the count is GroupInfos.Count plus one for the
                // workgroup entry; otherwise it is the lvGroups item count.
                if (civm.CustomMembers != null)
                {
                    expGroup.Uid = (cvm.GroupInfos.Count + 1).ToString();
                }
                else
                {
                    expGroup.Uid = (lvGroups.Items.Count).ToString();
                }
                borderGroupHint.Visibility = Visibility.Collapsed;

                FloatingInfo fi = new FloatingInfo(this.TryFindResource("ResCreatedSuccessfully").ToString());
                fi.Show();
            };
            cg.ShowDialog();
        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        private void BtnCreateContact_Click(object sender, RoutedEventArgs e)
        {
            // AddContact's Added handler reads the new Detail from the sender and hands it to
            // cvm.AddContact, which returns the contact's tag through the out parameter.
            AddContact ac = new AddContact();
            ac.Owner = Window.GetWindow(this);
            ac.Added += (o, arg) =>
            {
                AddContact t = o as AddContact;
                string tag = string.Empty;
                cvm.AddContact(t.Detail, out tag);

                expContacts.Uid = (cvm.ContactDetails.Count).ToString();

                // A new tag triggers the same "#"-last re-sort used for renames.
                if (!string.IsNullOrEmpty(tag) && !cvm.GroupTags.Contains(tag))
                {
                    cvm.GroupTags.Add(tag);
                    cvm.ContactDetails = new ObservableCollection<ContactDetail>(cvm.ContactDetails.OrderBy(d => d.GroupTag).OrderBy(cd => cd.GroupTag.Equals("#")));
                }

                FloatingInfo fi = new FloatingInfo(this.TryFindResource("ResAddedSuccessfully").ToString());
                fi.Show();
            };
            ac.ShowDialog();
        }

        private void LvContacts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when the selection is cleared, so only a real pick records
            // contactIndex, shows the card and drops the group highlight.
            ContactDetail cd = lvContacts.SelectedValue as ContactDetail;
            if (cd != null)
            {
                contactIndex = cvm.ContactDetails.IndexOf(cd);
                ItemSelectStyle(cd);
                ViewContactCard(cd);
                if (ciTemp != null)
                {
                    ciTemp.UnselectedBrush();
                    ciTemp.IsChecked = "0";
                    ciTemp = null;
                }
            }
        }

        /// <summary>
        /// 设置某个Contact详情视图
        /// </summary>
        public void SetContactView()
        {
            // After a delete, contactIndex still points at the removed position, which now holds
            // the following contact. If the last row was removed, the index equals Count and the
            // previous row is used: with 5 contacts, deleting index 4 leaves 4 rows and index 3 is
            // shown.
            if (cvm.ContactDetails.Count > 0)
            {
                ContactDetail cd = null;

                if (contactIndex < cvm.ContactDetails.Count)
                    cd = cvm.ContactDetails[contactIndex];
                else
                {
                    cd = cvm.ContactDetails[contactIndex - 1];
                }

                ItemSelectStyle(cd);
                ViewContactCard(cd);
            }
        }

        /// <summary>
        /// 删除联系人组
        /// </summary>
        private void GroupItem_DeleteGroup(object sender, EventArgs e)
        {
            // Works like the GroupMembers delete path, and also shows borderGroupHint again when
            // the last group is gone.
            ContactItem ci = sender as ContactItem;
            MessageBoxResult result = InfoBox.Show(this.TryFindResource("ResAreYouDeleteGroup").ToString() + "<" + ci.ContactName + ">?", "", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                ContactsViewModel.Instance.DeleteGroupAsync(ci.Uid, (ok) =>
                {
                    ContactCardContainer.Children.Clear();
                    //刷新群组人数
                    expGroup.Uid = (lvGroups.Items.Count).ToString();

                    if (lvGroups.Items.Count == 0)
                    {
                        expGroup.IsExpanded = false;
                        borderGroupHint.Visibility = Visibility.Visible;
                    }
                });
            }
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        private void ContactItem_DeleteContact(object sender, EventArgs e)
        {
            // Acts on the contact held by ccvm, not on the sender, so a card must have been shown
            // before.
            var result = InfoBox.Show(this.TryFindResource("ResAreYouDeleteContact").ToString() + "<" + ccvm.ContactDetailInfo.NickName + ">?", "", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                ccvm.DeleteContactAsync(ccvm.ContactDetailInfo.AreaCode, ccvm.ContactDetailInfo.Mobile, (ok) =>
                {
                    if (ok)
                    {
                        cvm.ContactDetails.Remove(ccvm.ContactDetailInfo);

                        if (GlobalData.AllContactDetail.Keys.Contains(ccvm.ContactDetailInfo.ID))
                        {
                            GlobalData.AllContactDetail.Remove(ccvm.ContactDetailInfo.ID);
                        }

                        //删除本地数据库的联系人信息
                        ccvm.DeleteContactFromDb(ccvm.ContactDetailInfo.ID);

                        expContacts.Uid = (lvContacts.Items.Count).ToString();
                        SetContactView();
                    }
                });
            }
        }

        //投诉联系人
        private void ContactItem_ComplaintContact(object sender, EventArgs e)
        {
            ContactItem ci = sender as ContactItem;

            // Reports the item's Uid as a user-type complaint, filed by the current user's id.
            string BeComplaintedUid = ci.Uid;
            string BeComplaintedUidType = GlobalData.ComplaintType.user.ToString();
            string whoDid = GlobalData.UserDetailInfo.id;

            GlobalData.Complaint(BeComplaintedUid, BeComplaintedUidType, whoDid);
        }

        /// <summary>
        /// 点击企业工作组事件
        /// </summary>
        private void CustomizationGroup_Selected(object sender, EventArgs e)
        {
            // Unlike GroupItem_Selected, this does not reset IsChecked on the previous item or on
            // the first group row.
            if (contactTemp != null)
            {
                contactTemp.IsChecked = "0";
                contactTemp = null;

                lvContacts.SelectedIndex = -1;
            }

            ContactItem ci = sender as ContactItem;
            if (ciTemp != null)
            {
                ciTemp.UnselectedBrush();
            }
            ci.SelectedBrush();
            ciTemp = ci;

            ViewCompanyMembers();
        }

        /// <summary>
        /// 搜索界面点击“客户支持群”
        /// </summary>
        public void ViewAddCustomizationMember()
        {
            // Opened from search: the contacts list collapses, the group list expands and the
            // workgroup entry is selected as if clicked.
            expContacts.IsExpanded = false;
            expGroup.IsExpanded = true;

            if (contactTemp != null)
            {
                contactTemp.IsChecked = "0";
                contactTemp = null;

                lvContacts.SelectedIndex = -1;
            }

            ContactItem ci = CustomizationGroup;
            if (ciTemp != null)
            {
                ciTemp.UnselectedBrush();
            }
            ci.SelectedBrush();
            ciTemp = ci;

            ViewCompanyMembers();
        }

        /// <summary>
        /// 解散或退出企业群组
        /// </summary>
        private void CustomizationGroup_DeleteGroup(object sender, EventArgs e)
        {
            //带-移交-的提示框
            if (GlobalData.IsAdmin)
            {
                // Admins get a transfer prompt. Choosing transfer closes it and opens
                // TransferAuthorization, whose success is passed to the open CompanyMembers view,
                // if any.
                TransferInfo ti = new TransferInfo(InfoType.Transfer, "");
                ti.Transfer += (n1, n2) =>
                {
                    ti.Close();
                    TransferAuthorization ta = new TransferAuthorization();
                    ta.Transferred += (u1, u2) =>
                    {
                        if (cm != null)
                        {
                            cm.AdminTransferred();
                        }
                    };
                    ta.Owner = Window.GetWindow(this);
                    ta.ShowDialog();
                };
                ti.Owner = Window.GetWindow(this);
                ti.ShowDialog();
            }
            else
            {
                // Other users get a quit prompt. On a successful quit the company id is cleared,
                // the first group is checked and shown, group sync is set and the logo is cleared.
                // The prompt closes only on success.
                TransferInfo ti = new TransferInfo(InfoType.Quit, "");
                ti.Quit += (n1, n2) =>
                {
                    civm.QuitCompanyAllAsync(delegate (bool quit)
                    {
                        if (quit)
                        {
                            GlobalData.UserDetailInfo.companyGroupId = string.Empty;

                            if (lvGroups.Items.Count > 0)
                            {
                                GroupInfo gi = lvGroups.Items[0] as GroupInfo;
                                gi.IsChecked = "1";

                                ViewGroupMembers(gi.ID, gi.GroupName);
                            }

                            //设置同步状态【群组】
                            civm.QuitCompany("group");

                            civm.SetLogo("");

                            ti.Close();
                        }
                    });
                };
                ti.Owner = Window.GetWindow(this);
                ti.ShowDialog();
            }
        }

        /// <summary>
        /// The latest CompanyMembers view created by ViewCompanyMembers, kept so an admin transfer
        /// can be reported to it.
        /// </summary>
        private CompanyMembers cm = null;

        /// <summary>
        /// 查看企业工作组
        /// </summary>
        private void ViewCompanyMembers()
        {
            // Each call replaces the card area with a fresh CompanyMembers view.
            ContactCardContainer.Children.Clear();
            cm = new CompanyMembers();
            ContactCardContainer.Children.Add(cm);


        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshContacts();
        }

        /// <summary>
        /// Refreshing the view re-runs CollectionViewSource_Filter on each text change.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            CollectionViewSource cvs = this.FindResource("ContactDetailsData") as CollectionViewSource;
            if (cvs != null)
            {
                cvs.View.Refresh();
            }

            lvContacts.UpdateLayout();
        }

        /// <summary>
        /// Empty search text accepts every contact. Otherwise a contact matches when NickName or
        /// Mobile contains the text (case-sensitive) or GroupTag equals the upper-cased text, so
        /// "b" matches tag "B". Items that are not ContactDetail keep the default Accepted value.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var txt = sbTxt.Txt;
            ContactDetail cd = e.Item as ContactDetail;
            if (cd != null)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = (cd.NickName != null && cd.NickName.Contains(txt)) || cd.GroupTag.Equals(txt.ToUpper()) || (cd.Mobile != null && cd.Mobile.Contains(txt));
                }
            }
        }
    }
}
