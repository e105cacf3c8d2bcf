/*
 * Loads the user's address-book contacts and member groups from server endpoints and exposes them
 * as observable collections for views to bind to. For contacts, the flow is: request the
 * address-book list, request batch details for the IDs, copy each address-book nickname onto its
 * detail, compute a one-letter group tag, cache the detail in GlobalData.AllContactDetail, and
 * publish a sorted collection. Some loaders first reuse rows from a local ContactInfoData store
 * and write new rows back to it. For groups, the flow is: request the group list, request batch
 * members, and optionally request batch member details. The detail step needs GroupInfos already
 * filled with Members, and it uses the address book fetched earlier to set nicknames. Every loader
 * is async void, so callers cannot await it and learn of completion only through the optional
 * callback.
 */
using Microsoft.International.Converters.PinYinConverter;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.Universals.DBQuery;
using MeetingBar.Views;
using MVVM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// Loaders replace the bound collections wholesale through their setters, which raise change
    /// notifications. AddContact, AddGroupAsync and DeleteGroupAsync instead edit the current
    /// collections in place.
    /// </summary>
    public class ContactsViewModel : ViewModelBase
    {
        /// <summary>
        /// Lock object that Instance holds while creating the single instance.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Lazily created single instance, returned by Instance.
        /// </summary>
        private static ContactsViewModel instance;

        /// <summary>
        /// Distinct group tags collected by the loaders that fetch details from the server. Entries
        /// are only appended, skipping duplicates, and nothing in this class clears the list.
        /// </summary>
        public List<string> GroupTags = new List<string>();

        /// <summary>
        /// Starts as an empty collection, so ContactDetails is not null before the first load;
        /// AddContact and SearchContacts both test for that.
        /// </summary>
        private ObservableCollection<ContactDetail> contactDetails = new ObservableCollection<ContactDetail>();

        private ObservableCollection<ContactDetail> selectContacts;

        /// <summary>
        /// Address book from the most recent address-book request, or null if that request returned
        /// null. The group detail methods read it to overlay nicknames, so they only show
        /// address-book names if a contact loader has already run.
        /// </summary>
        private List<ContactInfo> contactInfos;

        /// <summary>
        /// Starts empty, so GroupInfos is a valid empty collection until a group loader assigns it.
        /// </summary>
        private ObservableCollection<GroupInfo> groupInfos = new ObservableCollection<GroupInfo>();

        /// <summary>
        /// Stays null until a group detail method runs; AddGroupAsync skips adding to it while it
        /// is null.
        /// </summary>
        private ObservableCollection<GroupInfo> groupDetails;

        /// <summary>
        /// Flat list of every member detail gathered by the group detail loaders; a member who
        /// belongs to two groups appears twice.
        /// </summary>
        public List<ContactDetail> MemberDetails;

        /// <summary>
        /// Double-checked locking: the outer check avoids taking the lock once the instance exists,
        /// and the inner check stops two threads that both saw null from each creating an instance.
        /// </summary>
        internal static ContactsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new ContactsViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        public ObservableCollection<ContactDetail> ContactDetails
        {
            get
            {
                return contactDetails;
            }
            set
            {
                contactDetails = value;
                RaisePropertyChanged(() => ContactDetails);
            }
        }

        public ObservableCollection<ContactDetail> SelectContacts
        {
            get
            {
                return selectContacts;
            }
            set
            {
                selectContacts = value;
                RaisePropertyChanged(() => SelectContacts);
            }
        }

        /// <summary>
        /// 获取通讯录和联系人详情
        /// </summary>
        /// <param name="act"></param>
        public async void GetContactsDetailFromServerAsync(Action<int> act = null)
        {
            // Whether the global AllContactDetail dictionary, keyed by contact ID, is empty
            // decides the path. When it is empty, the address book and then the member details are
            // fetched from the server; otherwise the list is rebuilt from the dictionary with no
            // request. On the server path act is not called when either response is null or empty.
            if (GlobalData.AllContactDetail.Count == 0)
            {
                string contactsUrl = GlobalData.Host + "/api/addressBook/list";
                // The address-book list is stored in the field as well, because the group detail
                // methods reuse it later for nicknames.
                contactInfos = await DataRequestAdapter.HttpGetDataAsync<List<ContactInfo>>(contactsUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
                if (contactInfos != null && contactInfos.Count > 0)
                {
                    // The friend IDs become the "source" array in the body of the batch detail
                    // request.
                    List<string> contactIDs = contactInfos.Select(c => c.FriendID).ToList();
                    if (contactIDs != null && contactIDs.Count > 0)
                    {
                        string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                        // The raw response is assigned through the setter, which notifies bindings
                        // once here and a second time when the sorted collection is assigned
                        // below.
                        ContactDetails = await DataRequestAdapter.HttpPostRequestDataAsync<ObservableCollection<ContactDetail>>(detailUrl, new Dictionary<string, string>
                        {
                            { "token", GlobalData.Account.token }
                        },
                        new
                        {
                            source = contactIDs
                        });
                        if (ContactDetails != null && ContactDetails.Count > 0)
                        {
                            foreach (ContactDetail cd in ContactDetails)
                            {
                                // The address-book nickname replaces the server nickname when an
                                // entry matches; if the matching entry has a null nickname, the
                                // tag computed below becomes "#".
                                ContactInfo ci = contactInfos.FirstOrDefault(c => c.FriendID.Equals(cd.ID));
                                if (ci != null)
                                {
                                    cd.NickName = ci.NickName;
                                }
                                
                                // The tag is the first letter of the nickname, for example "Bob"
                                // gives "B"; an empty nickname or a leading digit gives "#".
                                cd.GroupTag = GetFirstLetterByPinyin(cd.NickName);
                                if (!GroupTags.Contains(cd.GroupTag))
                                {
                                    GroupTags.Add(cd.GroupTag);
                                }

                                // The first object cached for an ID wins, so a later load never
                                // replaces an existing cache entry with a newer object.
                                if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                                {
                                    GlobalData.AllContactDetail.Add(cd.ID, cd);
                                }
                            }
                            // LINQ OrderBy is stable, so the second OrderBy moves every "#" entry
                            // after the lettered ones while keeping their letter order. For
                            // example, tags C, #, A become A, C, #.
                            ContactDetails = new ObservableCollection<ContactDetail>(ContactDetails.OrderBy(cd => cd.GroupTag).OrderBy(cd => cd.GroupTag.Equals("#")));
                            if(act != null)
                                act(ContactDetails.Count);
                        }
                    }
                }                
            }
            else
            {
                // Clear empties the collection object that views are currently bound to before a
                // new one is assigned. The dictionary still holds the same ContactDetail objects,
                // so they are not lost.
                if (ContactDetails != null)
                {
                    ContactDetails.Clear();
                }
                // This branch only runs when the dictionary is non-empty, so this test holds and
                // ContactDetails is always reassigned before act reads its count.
                if (GlobalData.AllContactDetail.Count > 0)
                {
                    ContactDetails = new ObservableCollection<ContactDetail>(GlobalData.AllContactDetail.Values.OrderBy(cd => cd.GroupTag).OrderBy(cd => cd.GroupTag.Equals("#")));                    
                }
                if (act != null)
                    act(ContactDetails.Count);
            }
        }

        /// <summary>
        /// 获取通讯录和联系人详情
        /// </summary>
        /// <param name="act"></param>
        public async void GetContactsDetailAsync(Action<int> act = null)
        {
            // Works like GetContactsDetailFromServerAsync, but details already saved in the local
            // ContactInfoData store are reused, and only IDs missing from the store are requested
            // from the server.
            if (GlobalData.AllContactDetail.Count == 0)
            {
                string contactsUrl = GlobalData.Host + "/api/addressBook/list";
                contactInfos = await DataRequestAdapter.HttpGetDataAsync<List<ContactInfo>>(contactsUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
                if (contactInfos != null && contactInfos.Count > 0)
                {
                    List<string> contactIDs = new List<string>();
                    // The store stays open through the nickname updates and inserts below and is
                    // disposed after the server step.
                    ContactInfoData cid = new ContactInfoData();
                    List<ContactDetail> cds = cid.GetContactDetails();
                    if (cds != null && cds.Count > 0)
                    {
                        foreach (ContactInfo ci in contactInfos)
                        {
                            // Each address-book entry is matched to a stored row by ID; unmatched
                            // IDs are queued for the server.
                            ContactDetail cd = cds.FirstOrDefault(c => c.ID.Equals(ci.FriendID));
                            if (cd != null)
                            {
                                // A null or empty address-book nickname never overwrites the
                                // stored one. A changed nickname is written back to the store
                                // together with its new tag, so the next load reads the current
                                // name.
                                if(!string.IsNullOrEmpty(ci.NickName) && ci.NickName != cd.NickName)
                                {
                                    cd.NickName = ci.NickName;
                                    string gtag = GetFirstLetterByPinyin(ci.NickName);
                                    cd.GroupTag = gtag;
                                    cid.UpdateNickName(cd.ID, ci.NickName, gtag);
                                }

                                if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                                {
                                    GlobalData.AllContactDetail.Add(cd.ID, cd);
                                }
                            }
                            else
                            {
                                // Friends who have no stored row yet are collected here, and only
                                // they are requested from the server below.
                                contactIDs.Add(ci.FriendID);
                            }                            
                        }
                        // Rows of contacts no longer in the address book are not shown.
                        cds.RemoveAll(c => !contactInfos.Any(ci => ci.FriendID.Equals(c.ID)));
                    }
                    else
                        contactIDs = contactInfos.Select(c => c.FriendID).ToList();
                    // When every friend was found in the store, this list is empty and the batch
                    // detail request is skipped.
                    if (contactIDs != null && contactIDs.Count > 0)
                    {
                        string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                        List<ContactDetail> contacts = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
                        {
                            { "token", GlobalData.Account.token }
                        },
                        new
                        {
                            source = contactIDs
                        });
                        if (contacts != null && contacts.Count > 0)
                        {
                            foreach (ContactDetail cd in contacts)
                            {
                                // Details fetched from the server receive the address-book
                                // nickname the same way as on the server-only path.
                                ContactInfo ci = contactInfos.FirstOrDefault(c => c.FriendID.Equals(cd.ID));
                                if (ci != null)
                                {
                                    cd.NickName = ci.NickName;
                                }
                                
                                // The tag is computed from the nickname that was just set; see
                                // GetFirstLetterByPinyin.
                                cd.GroupTag = GetFirstLetterByPinyin(cd.NickName);
                                if (!GroupTags.Contains(cd.GroupTag))
                                {
                                    GroupTags.Add(cd.GroupTag);
                                }

                                if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                                {
                                    GlobalData.AllContactDetail.Add(cd.ID, cd);
                                }

                                // Each new detail is saved to the store, so the next load finds it
                                // there instead of asking the server.
                                cid.InsertContactInfo(cd);
                            }
                            // The fetched details are appended to the stored rows, so the
                            // published list holds both before sorting.
                            cds.AddRange(contacts);
                        }
                    }
                    cid.Dispose();
                    if (cds != null && cds.Count > 0)
                    {
                        // Same stable two-pass sort: letters first in tag order, then all "#"
                        // entries.
                        ContactDetails = new ObservableCollection<ContactDetail>(cds.OrderBy(cd => cd.GroupTag).OrderBy(cd => cd.GroupTag.Equals("#")));
                        if (act != null)
                            act(ContactDetails.Count);
                    }
                }
            }
            else
            {
                // Cache path, identical to the one in GetContactsDetailFromServerAsync.
                if (ContactDetails != null)
                {
                    ContactDetails.Clear();
                }
                if (GlobalData.AllContactDetail.Count > 0)
                {
                    ContactDetails = new ObservableCollection<ContactDetail>(GlobalData.AllContactDetail.Values.OrderBy(cd => cd.GroupTag).OrderBy(cd => cd.GroupTag.Equals("#")));
                }
                if (act != null)
                    act(ContactDetails.Count);
            }
        }

        /// <summary>
        /// Forced reload of the address book that always asks the server for the current friend
        /// list. Details are reused from the cache or the store where possible; isUpdate false
        /// returns at once without calling act.
        /// </summary>
        public async void RefreshContactsDetailAsync(Action<int> act = null, bool isUpdate = true)
        {
            if (isUpdate)
            {
                string contactsUrl = GlobalData.Host + "/api/addressBook/list";
                contactInfos = await DataRequestAdapter.HttpGetDataAsync<List<ContactInfo>>(contactsUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
                if (contactInfos != null && contactInfos.Count > 0)
                {
                    List<string> contactIDs = new List<string>();
                    List<ContactDetail> cds = null;
                    ContactInfoData cid = new ContactInfoData();
                    // With an empty cache, stored rows are reconciled exactly as in
                    // GetContactsDetailAsync.
                    if (GlobalData.AllContactDetail.Count == 0)
                    {
                        cds = cid.GetContactDetails();
                        if (cds != null && cds.Count > 0)
                        {
                            foreach (ContactInfo ci in contactInfos)
                            {
                                ContactDetail cd = cds.FirstOrDefault(c => c.ID.Equals(ci.FriendID));
                                if (cd != null)
                                {
                                    if (!string.IsNullOrEmpty(ci.NickName) && ci.NickName != cd.NickName)
                                    {
                                        cd.NickName = ci.NickName;
                                        string gtag = GetFirstLetterByPinyin(ci.NickName);
                                        cd.GroupTag = gtag;
                                        cid.UpdateNickName(cd.ID, ci.NickName, gtag);
                                    }

                                    if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                                    {
                                        GlobalData.AllContactDetail.Add(cd.ID, cd);
                                    }
                                }
                                else
                                {
                                    contactIDs.Add(ci.FriendID);
                                }
                            }
                            // Stored rows for IDs that are not in the fresh address book are
                            // dropped before publishing.
                            cds.RemoveAll(c => !contactInfos.Any(ci => ci.FriendID.Equals(c.ID)));
                        }
                        else
                            contactIDs = contactInfos.Select(c => c.FriendID).ToList();
                    }
                    else
                    {
                        // cds is only assigned in the other branch, so here it is always null and
                        // a new list is created.
                        if(cds == null)
                        {
                            cds = new List<ContactDetail>();
                        }
                        foreach (ContactInfo ci in contactInfos)
                        {
                            // Cached objects are reused as they are; on this branch their
                            // nicknames are not compared with the fresh address book.
                            if (GlobalData.AllContactDetail.ContainsKey(ci.FriendID))
                            {
                                cds.Add(GlobalData.AllContactDetail[ci.FriendID]);
                            }
                            else
                            {
                                contactIDs.Add(ci.FriendID);
                            }
                        }
                    }
                    // Only IDs found neither in the cache nor in the store reach the batch detail
                    // request.
                    if (contactIDs != null && contactIDs.Count > 0)
                    {
                        string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                        List<ContactDetail> contacts = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
                        {
                            { "token", GlobalData.Account.token }
                        },
                        new
                        {
                            source = contactIDs
                        });
                        if (contacts != null && contacts.Count > 0)
                        {
                            foreach (ContactDetail cd in contacts)
                            {
                                ContactInfo ci = contactInfos.FirstOrDefault(c => c.FriendID.Equals(cd.ID));
                                if (ci != null)
                                {
                                    cd.NickName = ci.NickName;
                                }

                                cd.GroupTag = GetFirstLetterByPinyin(cd.NickName);
                                if (!GroupTags.Contains(cd.GroupTag))
                                {
                                    GroupTags.Add(cd.GroupTag);
                                }

                                if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                                {
                                    GlobalData.AllContactDetail.Add(cd.ID, cd);
                                }

                                // New details are saved to the store before it is disposed a few
                                // lines below.
                                cid.InsertContactInfo(cd);
                            }
                            cds.AddRange(contacts);
                        }
                    }
                    cid.Dispose();
                    if (cds != null && cds.Count > 0)
                    {
                        // The order is tag, then nickname within a tag, and the final stable
                        // OrderBy moves "#" to the end. For example, (B,"Zed"), (#,"1x"),
                        // (B,"Amy") become (B,"Amy"), (B,"Zed"), (#,"1x").
                        ContactDetails = new ObservableCollection<ContactDetail>(cds.OrderBy(cd => cd.GroupTag).ThenBy(cd => cd.NickName).OrderBy(cd => cd.GroupTag.Equals("#")));
                        if (act != null)
                            act(ContactDetails.Count);
                    }
                }
            }
        }

        /// <summary>
        /// 获取联系人详情
        /// </summary>
        /// <returns></returns>
        public async void ContactDetailAsync(List<string> members,Action<List<ContactDetail>> act = null)
        {
            // Plain batch lookup of the given member IDs: nothing is cached, no nicknames or tags
            // are set, and act runs only for a non-empty result.
            string detailUrl = GlobalData.Host + "/api/member/batch/detail";
            List<ContactDetail> cds = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            },
            new
            {
                source = members
            });
            if (cds != null && cds.Count > 0)
            {
                if (act != null)
                    act(cds);
            }
        }

        public async void GetContactDetailByIDAsync(string id, Action<ContactDetail> act = null)
        {
            // The ID is appended to the query string as it is, and act runs only when a detail
            // comes back.
            string contactUrl = GlobalData.Host + "/api/member/detail?id=" + id;
            ContactDetail cd = await DataRequestAdapter.HttpGetDataAsync<ContactDetail>(contactUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
            if(cd != null)
            {
                if (act != null)
                    act(cd);
            }
        }

        /// <summary>
        /// 新增联系人，并返回新增人首字母（手动添加参会人时使用）
        /// </summary>
        /// <param name="cd"></param>
        /// <param name="tag"></param>
        public void AddContact(ContactDetail cd,out string tag)
        {
            // Only while ContactDetails exists is the contact tagged, listed, cached and stored.
            // When it is null, tag returns whatever GroupTag the caller's object already had.
            if (ContactDetails != null)
            {
                cd.GroupTag = GetFirstLetterByPinyin(cd.NickName);
                // The new contact is appended at the end rather than inserted at its sorted
                // position.
                ContactDetails.Add(cd);

                if (!GlobalData.AllContactDetail.ContainsKey(cd.ID))
                {
                    GlobalData.AllContactDetail.Add(cd.ID, cd);
                }

                // A store is opened just for this insert and disposed right after, so the contact
                // survives into later store-based loads.
                ContactInfoData cid = new ContactInfoData();
                cid.InsertContactInfo(cd);
                cid.Dispose();
            }
            tag = cd.GroupTag;
        }

        /// <summary>
        /// 搜索联系人详情
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public ObservableCollection<ContactDetail> SearchContacts(string txt)
        {
            // Stays null when there are no contacts, so callers get null rather than an empty
            // collection.
            ObservableCollection<ContactDetail> sources = null;
            if (ContactDetails != null && ContactDetails.Count > 0)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    // An empty search returns the bound collection itself, not a copy, so changes
                    // made to the result also change ContactDetails.
                    return ContactDetails;
                }
                else
                {
                    // A contact matches when its nickname contains the text (case-sensitive), its
                    // tag equals the upper-cased text, or its mobile number contains the text. For
                    // example, "a" matches every contact tagged "A"; text longer than one
                    // character can never match a tag.
                    sources = new ObservableCollection<ContactDetail>(ContactDetails.Where(cd => (cd.NickName != null && cd.NickName.Contains(txt)) || cd.GroupTag.Equals(txt.ToUpper()) || (cd.Mobile != null && cd.Mobile.Contains(txt))));                    
                }
            }
            return sources;
        }

        /// <summary>
        /// 获取所有分组信息及其成员信息
        /// </summary>
        public ObservableCollection<GroupInfo> GroupInfos
        {
            get
            {
                return groupInfos;
            }
            set
            {
                groupInfos = value;
                RaisePropertyChanged(() => GroupInfos);
            }
        }

        /// <summary>
        /// 获取所有分组信息及其成员信息
        /// </summary>
        public async void GetAllGroupInfoAsync(Action<int> act = null)
        {
            // Loads every group and then every group's members in one batch request, replacing
            // GroupInfos with the server's list.
            string groupsUrl = GlobalData.Host + "/api/memberGroup/list";
            // The response is assigned directly, so GroupInfos may briefly be null until the else
            // branch assigns an empty collection.
            GroupInfos = await DataRequestAdapter.HttpGetDataAsync<ObservableCollection<GroupInfo>>(groupsUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
            if (GroupInfos != null && GroupInfos.Count > 0)
            {
                List<string> groupIDs = GroupInfos.Select(g => g.ID).ToList();
                if (groupIDs != null && groupIDs.Count > 0)
                {
                    string membersUrl = GlobalData.Host + "/api/memberGroupMember/batch/list";
                    // This endpoint takes its ID array under "sources", while the batch detail
                    // endpoint uses "source".
                    List<GroupMember> groupMembers = await DataRequestAdapter.HttpPostRequestDataAsync<List<GroupMember>>(membersUrl, new Dictionary<string, string>
                    {
                        { "token", GlobalData.Account.token }
                    },
                    new
                    {
                        sources = groupIDs
                    });
                    if (groupMembers != null && groupMembers.Count > 0)
                    {
                        foreach (GroupInfo g in GroupInfos)
                        {
                            // FindAll returns an empty list rather than null, so every group gets
                            // a list and a count, "0" when it has no members.
                            g.Members = groupMembers.FindAll(m => m.GroupId.Equals(g.ID));
                            if (g.Members != null)
                            {
                                g.MemberCount = g.Members.Count.ToString();
                            }
                        }
                    }
                }
                // act runs even when the members request returned nothing; in that case each group
                // keeps whatever Members the group list carried.
                if (act != null)
                    act(GroupInfos.Count);
            }
            else
            {
                // An empty or failed response leaves an empty collection, and act is not called.
                GroupInfos = new ObservableCollection<GroupInfo>();
            }
        }

        /// <summary>
        /// Incremental group refresh that uses the AllGroupInfo cache and each group's VersionNo.
        /// Members are requested only for groups that are new or whose version changed; unchanged
        /// groups keep their cached objects.
        /// </summary>
        public async void RefreshAllGroupInfoAsync(Action<int> act = null,bool isUpdate = true)
        {
            if (isUpdate)
            {
                string groupsUrl = GlobalData.Host + "/api/memberGroup/list";
                List<GroupInfo> infos = await DataRequestAdapter.HttpGetDataAsync<List<GroupInfo>>(groupsUrl, new Dictionary<string, string>()
                {
                    { "token", GlobalData.Account.token }
                });
                if (infos != null && infos.Count > 0)
                {
                    List<GroupInfo> groups = new List<GroupInfo>();
                    List<string> groupIDs = new List<string>();
                    // With an empty cache every group is refreshed. Otherwise, for example, cache
                    // {g1:v1, g2:v2} against server {g1:v1, g2:v3, g3:v1} sends only g2 and g3.
                    if (GlobalData.AllGroupInfo.Count == 0)
                    {
                        groupIDs.AddRange(infos.Select(g => g.ID).ToList());
                        groups = infos.ToList();

                    }
                    else
                    {
                        foreach (GroupInfo g in infos)
                        {
                            if (GlobalData.AllGroupInfo.ContainsKey(g.ID))
                            {
                                // A null cached entry yields null here, which differs from any
                                // non-null server version, so that group is requested again.
                                if (GlobalData.AllGroupInfo[g.ID]?.VersionNo != g.VersionNo)
                                {
                                    groupIDs.Add(g.ID);
                                    groups.Add(g);
                                }
                            }
                            else
                            {
                                groupIDs.Add(g.ID);
                                groups.Add(g);
                            }
                        }
                    }

                    if (groupIDs != null && groupIDs.Count > 0)
                    {
                        string membersUrl = GlobalData.Host + "/api/memberGroupMember/batch/list";
                        List<GroupMember> groupMembers = await DataRequestAdapter.HttpPostRequestDataAsync<List<GroupMember>>(membersUrl, new Dictionary<string, string>
                    {
                        { "token", GlobalData.Account.token }
                    },
                        new
                        {
                            sources = groupIDs
                        });
                        // When the members request returns nothing, the changed groups are not
                        // written to the cache, so their old cached versions stay and will be
                        // requested again next time.
                        if (groupMembers != null && groupMembers.Count > 0)
                        {
                            foreach (GroupInfo g in groups)
                            {
                                g.Members = groupMembers.FindAll(m => m.GroupId.Equals(g.ID));
                                if (g.Members != null)
                                {
                                    g.MemberCount = g.Members.Count.ToString();
                                }
                                // The cached object is replaced rather than updated, so any
                                // binding that holds the old object will not see the new members.
                                if (GlobalData.AllGroupInfo.ContainsKey(g.ID))
                                {
                                    GlobalData.AllGroupInfo[g.ID] = g;
                                }
                                else
                                {
                                    GlobalData.AllGroupInfo.Add(g.ID, g);
                                }
                            }
                        }                        
                    }

                    if(GlobalData.AllGroupInfo.Count > 0)
                    {
                        // The list is rebuilt from the dictionary's values, so its order follows
                        // the dictionary rather than the server's response.
                        GroupInfos = new ObservableCollection<GroupInfo>(GlobalData.AllGroupInfo.Values);
                        if (act != null)
                            act(GroupInfos.Count);
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有分组和成员
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<GroupInfo> GroupDetails
        {
            get
            {
                return groupDetails;
            }
            set
            {
                groupDetails = value;
                RaisePropertyChanged(() => GroupDetails);
            }
        }

        /// <summary>
        /// 获取所有分组和成员的详情
        /// </summary>
        /// <returns></returns>
        public async void GetGroupDetailsAsync(Action<int> act = null)
        {
            // MemberDetails is reset before anything else, even when there are no groups to load.
            MemberDetails = new List<ContactDetail>();
            // Needs GroupInfos with Members already filled, which means one of the group loaders
            // must have reported through its callback first.
            if (GroupInfos != null && GroupInfos.Count > 0)
            {
                GroupDetails = new ObservableCollection<GroupInfo>();
                foreach (GroupInfo group in GroupInfos)
                {
                    if (group.Members != null && group.Members.Count > 0)
                    {
                        List<string> contactIDs = group.Members.Select(c => c.MemberID).ToList();
                        string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                        // Each group makes its own batch detail request, awaited one after
                        // another, so the total time grows with the number of groups.
                        List<ContactDetail> details = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
                        {
                            { "token", GlobalData.Account.token }
                        },
                        new
                        {
                            source = contactIDs
                        });
                        if (details != null && details.Count > 0)
                        {
                            // Nicknames are overlaid only if a contact loader has filled
                            // contactInfos; otherwise the server's names stay.
                            if (contactInfos != null)
                            {
                                foreach (ContactDetail cd in details)
                                {
                                    ContactInfo ci = contactInfos.FirstOrDefault(c => c.FriendID.Equals(cd.ID));
                                    if (ci != null)
                                    {
                                        cd.NickName = ci.NickName;
                                    }
                                }
                            }
                            
                            group.Contacts = new ObservableCollection<ContactDetail>(details);
                            MemberDetails.AddRange(details);
                            // Groups with no members, or whose detail response is empty, are left
                            // out of GroupDetails.
                            GroupDetails.Add(group);
                        }
                    }
                }
                // act runs whenever GroupInfos is non-empty, even when GroupDetails ended up with
                // zero groups.
                if (act != null)
                    act(GroupDetails.Count);
            }
        }

        /// <summary>
        /// Cache-first version of GetGroupDetailsAsync that builds each group's contacts from
        /// AllContactDetail and requests only the members the cache does not hold.
        /// </summary>
        public async void GetGroupDetailsFromCacheAsync(Action<int> act = null)
        {
            MemberDetails = new List<ContactDetail>();
            if (GroupInfos != null && GroupInfos.Count > 0)
            {
                GroupDetails = new ObservableCollection<GroupInfo>();
                foreach (GroupInfo group in GroupInfos)
                {
                    if (group.Members != null && group.Members.Count > 0)
                    {
                        List<ContactDetail> contacts = new List<ContactDetail>();
                        List<string> contactIDs = new List<string>();
                        // Each member is taken from the cache if present, built from the signed-in
                        // user's own profile if it is that user, and otherwise queued for the
                        // server.
                        group.Members.ForEach(g => {
                            if (GlobalData.AllContactDetail.ContainsKey(g.MemberID))
                            {
                                contacts.Add(GlobalData.AllContactDetail[g.MemberID]);
                            }
                            else
                            {
                                // The signed-in user is not in their own address book, so a detail
                                // is built from UserDetailInfo; NickName and GroupTag are not set
                                // on it.
                                if (g.MemberID == GlobalData.UserDetailInfo.id)
                                {
                                    contacts.Add(new ContactDetail {
                                        ID = GlobalData.UserDetailInfo.id,
                                        Mobile = GlobalData.UserDetailInfo.mobile,
                                        RealName = GlobalData.UserDetailInfo.realName,
                                        HeadImg = GlobalData.UserDetailInfo.headImg,
                                        Position = GlobalData.UserDetailInfo.position,
                                        CompanyGroupID = GlobalData.UserDetailInfo.companyGroupId                                        
                                    });
                                } else
                                {
                                    contactIDs.Add(g.MemberID);
                                }                                
                            }
                                
                        });
                        // Only members missing from both the cache and the profile are requested,
                        // and the fetched details are not added to AllContactDetail.
                        if (contactIDs.Count > 0)
                        {
                            string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                            List<ContactDetail> details = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
                            {
                                { "token", GlobalData.Account.token }
                            }, new { source = contactIDs });
                            if (details != null && details.Count > 0)
                            {
                                if (contactInfos != null)
                                {
                                    foreach (ContactDetail cd in details)
                                    {
                                        ContactInfo ci = contactInfos.FirstOrDefault(c => c.FriendID.Equals(cd.ID));
                                        if (ci != null)
                                        {
                                            cd.NickName = ci.NickName;
                                        }
                                    }
                                }
                                // Fetched details go after the cached ones, so within a group
                                // cached members come first in member order, followed by fetched
                                // members.
                                contacts.AddRange(details);
                            }
                        }

                        group.Contacts = new ObservableCollection<ContactDetail>(contacts);
                        MemberDetails.AddRange(contacts);
                        // Unlike GetGroupDetailsAsync, the group is added even when its contacts
                        // list is empty because the request failed.
                        GroupDetails.Add(group);
                    }
                }
                if (act != null)
                    act(GroupDetails.Count);
            }
        }

        /// <summary>
        /// 新增群组
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="members"></param>
        /// <returns></returns>
        public async void AddGroupAsync(string groupName, List<string> members,Action<bool> act = null)
        {
            // Creates a group on the server, then reads its members back and fetches their details
            // before adding it to the cache, GroupInfos, MemberDetails and GroupDetails.
            string addUrl = GlobalData.Host + "/api/memberGroup/add";
            GroupInfo group = await DataRequestAdapter.HttpPostRequestDataAsync<GroupInfo>(addUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            },
            new
            {
                name = groupName,
                memberIds = new List<string>(members)
            });
            if (group != null)
            {
                string membersUrl = GlobalData.Host + "/api/memberGroupMember/batch/list";
                // The members are read back from the server for the new group's ID instead of
                // reusing the members argument.
                List<GroupMember> groupMembers = await DataRequestAdapter.HttpPostRequestDataAsync<List<GroupMember>>(membersUrl, new Dictionary<string, string>
                    {
                        { "token", GlobalData.Account.token }
                    },
                    new
                    {
                        sources = new List<string>{group.ID}
                    });
                if (groupMembers != null && groupMembers.Count > 0)
                {
                    group.Members = groupMembers;
                    group.MemberCount = groupMembers.Count.ToString();

                    if (GlobalData.AllGroupInfo.ContainsKey(group.ID))
                    {
                        GlobalData.AllGroupInfo[group.ID] = group;
                    }
                    else
                    {
                        GlobalData.AllGroupInfo.Add(group.ID, group);
                    }

                    // The new group is appended to the bound list; a null GroupInfos skips this
                    // step but the group is still cached.
                    if (GroupInfos != null)
                        GroupInfos.Add(group);
                    List<string> contactIDs = group.Members.Select(c => c.MemberID).ToList();
                    string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                    ObservableCollection<ContactDetail> details = await DataRequestAdapter.HttpPostRequestDataAsync<ObservableCollection<ContactDetail>>(detailUrl, new Dictionary<string, string>
                    {
                        { "token", GlobalData.Account.token }
                    },
                    new
                    {
                        source = contactIDs
                    });
                    if (details != null && details.Count > 0)
                    {
                        foreach (ContactDetail cd in details)
                        {
                            // Members without a nickname show their real name instead.
                            if (string.IsNullOrEmpty(cd.NickName))
                            {
                                cd.NickName = cd.RealName;
                            }
                        }
                        group.Contacts = details;
                        if (MemberDetails != null)
                            MemberDetails.AddRange(details);
                        if (GroupDetails != null)
                            GroupDetails.Add(group);
                        // act is only ever called with true; every failed step simply returns
                        // without calling it.
                        if (act != null)
                            act(true);
                    }
                }
            }
        }

        /// <summary>
        /// 删除分组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async void DeleteGroupAsync(string id,Action<bool> act = null)
        {
            // Deletes a group on the server; only a response whose head.code is "200" removes it
            // locally.
            string deleteUrl = GlobalData.Host + "/api/memberGroup/delete";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            },
            new
            {
                id = id                
            });
            if (!string.IsNullOrEmpty(response))
            {
                JToken tokenData = JToken.Parse(response);
                // The raw response is parsed as JSON, and the status is read from head.code.
                string code = tokenData["head"]["code"].ToObject<string>();
                if (code.ToLower() == "200")
                {
                    // The list entry and the cache entry are both found by the exact id. When no
                    // group matches, Contains is false and nothing is removed.
                    if (GroupInfos != null && GroupInfos.Count > 0 && GroupInfos.Contains(GroupInfos.FirstOrDefault(g => g.ID.Equals(id))))
                    {
                        GroupInfos.Remove(GroupInfos.FirstOrDefault(g => g.ID.Equals(id)));
                        // The cache entry is removed only when the group was also found in
                        // GroupInfos.
                        if(GlobalData.AllGroupInfo.ContainsKey(id))
                        {
                            GlobalData.AllGroupInfo.Remove(id);
                        }
                    }
                    if (act != null)
                        act(true);                    
                }
                else
                {
                    // On failure the server's head.msg is shown in a message box and act is not
                    // called.
                    InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(),"", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Computes the single-character group tag used for sorting and searching, with "#" as the
        /// fallback that the sorts move to the end.
        /// </summary>
        public static string GetFirstLetterByPinyin(string str)
        {
            // Null or empty input, a first character that is not a letter, and any exception all
            // leave this "#".
            string tStr = "#";
            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    string strTemp = str.Substring(0, 1);
                    // A first character that encodes to one byte under the default encoding is
                    // handled as Latin; anything longer is handed to the pinyin converter.
                    byte[] b = Encoding.Default.GetBytes(strTemp);

                    if (b.Length == 1)
                    {
                        // An ASCII letter is upper-cased, for example "alice" gives "A"; a
                        // single-byte digit or symbol gives "#".
                        Regex regex = new Regex("^[A-Za-z]");
                        if (regex.IsMatch(strTemp))
                            tStr = strTemp.ToUpper();
                    }
                    else
                    {
                        // The tag is the first character of the first pinyin reading the library
                        // reports. If the library throws, the empty catch leaves "#".
                        ChineseChar cc = new ChineseChar(strTemp[0]);
                        tStr = cc.Pinyins[0].ToString().Substring(0, 1);
                    }
                }
                catch
                {

                }
            }
            return tStr;
        }

        /// <summary>
        /// Instance variant that computes the tag from the first two encoded bytes instead of the
        /// pinyin library; the fallbacks for empty input, single-byte input and exceptions match
        /// GetFirstLetterByPinyin.
        /// </summary>
        public string GetFirstLetter(string str)
        {
            string tStr = "#";
            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    string strTemp = str.Substring(0, 1);
                    byte[] b = Encoding.Default.GetBytes(strTemp);

                    if (b.Length == 1)
                    {
                        Regex regex = new Regex("^[A-Za-z]");
                        if (regex.IsMatch(strTemp))
                            tStr = strTemp.ToUpper();
                    }
                    else
                    {
                        // The first two bytes are combined into one number, for example bytes 187
                        // and 112 give 187*256+112 = 47984.
                        long chrAsc = b[0] * 256 + b[1];
                        // The ranges are contiguous and tested in ascending order, each mapping to
                        // one letter. I, U and V have no range, and a value below 45217 or above
                        // 55289 falls through to "#". For example, 47984 falls in 47614..48118 and
                        // returns "H".
                        if (chrAsc >= 45217 && chrAsc <= 45252)
                        {
                            return "A";
                        }
                        else if (chrAsc >= 45253 && chrAsc <= 45760)
                        {
                            return "B";
                        }
                        else if (chrAsc >= 45761 && chrAsc <= 46317)
                        {
                            return "C";
                        }
                        else if (chrAsc >= 46318 && chrAsc <= 46825)
                        {
                            return "D";
                        }
                        else if (chrAsc >= 46826 && chrAsc <= 47009)
                        {
                            return "E";
                        }
                        else if (chrAsc >= 47010 && chrAsc <= 47296)
                        {
                            return "F";
                        }
                        else if (chrAsc >= 47297 && chrAsc <= 47613)
                        {
                            return "G";
                        }
                        else if (chrAsc >= 47614 && chrAsc <= 48118)
                        {
                            return "H";
                        }
                        else if (chrAsc >= 48119 && chrAsc <= 49061)
                        {
                            return "J";
                        }
                        else if (chrAsc >= 49062 && chrAsc <= 49323)
                        {
                            return "K";
                        }
                        else if (chrAsc >= 49324 && chrAsc <= 49895)
                        {
                            return "L";
                        }
                        else if (chrAsc >= 49896 && chrAsc <= 50370)
                        {
                            return "M";
                        }
                        else if (chrAsc >= 50371 && chrAsc <= 50613)
                        {
                            return "N";
                        }
                        else if (chrAsc >= 50614 && chrAsc <= 50621)
                        {
                            return "O";
                        }
                        else if (chrAsc >= 50622 && chrAsc <= 50905)
                        {
                            return "P";
                        }
                        else if (chrAsc >= 50906 && chrAsc <= 51386)
                        {
                            return "Q";
                        }
                        else if (chrAsc >= 51387 && chrAsc <= 51445)
                        {
                            return "R";
                        }
                        else if (chrAsc >= 51446 && chrAsc <= 52217)
                        {
                            return "S";
                        }
                        else if (chrAsc >= 52218 && chrAsc <= 52697)
                        {
                            return "T";
                        }
                        else if (chrAsc >= 52698 && chrAsc <= 52979)
                        {
                            return "W";
                        }
                        else if (chrAsc >= 52980 && chrAsc <= 53688)
                        {
                            return "X";
                        }
                        else if (chrAsc >= 53689 && chrAsc <= 54480)
                        {
                            return "Y";
                        }
                        else if (chrAsc >= 54481 && chrAsc <= 55289)
                        {
                            return "Z";
                        }
                    }
                }
                catch
                {

                }
            }
            return tStr;
        }
    }
}
