using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// The members of the group opened in the contacts tab, and the group's rename.
    /// </summary>
    public class GroupMembersViewModel : ViewModelBase
    {
        private static readonly object _lock = new object();
        private static GroupMembersViewModel instance = null;

        public static GroupMembersViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new GroupMembersViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private static Dictionary<string, string> Heads()
        {
            return new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            };
        }

        private ObservableCollection<ContactDetail> memberDetails;
        public ObservableCollection<ContactDetail> MemberDetails
        {
            get { return memberDetails; }
            set
            {
                memberDetails = value;
                RaisePropertyChanged(() => MemberDetails);
            }
        }

        /// <summary>
        /// Fills a new MemberDetails with the group's members in the group's order: contacts as
        /// listed in contacts (with their address-book names), the others fetched from the
        /// service and shown by their real name when they have no nickname. done runs at the end.
        /// </summary>
        public async void GetGroupMembersDetail(string groupId, List<GroupInfo> groups, ObservableCollection<ContactDetail> contacts, Action done)
        {
            GroupInfo group = groups?.FirstOrDefault(g => g.ID == groupId);
            List<string> ids = group?.Members?.Select(m => m.MemberID).Distinct().ToList() ?? new List<string>();
            Dictionary<string, ContactDetail> found = new Dictionary<string, ContactDetail>();
            foreach (string id in ids)
            {
                ContactDetail cd = contacts?.FirstOrDefault(c => c.ID == id);
                if (cd != null)
                {
                    found[id] = cd;
                }
            }

            List<string> missing = ids.Where(id => !found.ContainsKey(id)).ToList();
            if (missing.Count > 0)
            {
                string detailUrl = GlobalData.Host + "/api/member/batch/detail";
                List<ContactDetail> details = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, Heads(), new { source = missing });
                if (details != null)
                {
                    foreach (ContactDetail cd in details)
                    {
                        if (string.IsNullOrEmpty(cd.NickName))
                        {
                            cd.NickName = cd.RealName;
                        }
                        found[cd.ID] = cd;
                    }
                }
            }

            MemberDetails = new ObservableCollection<ContactDetail>(ids.Where(found.ContainsKey).Select(id => found[id]));
            done?.Invoke();
        }

        /// <summary>
        /// act(true) runs only when the service renamed the group.
        /// </summary>
        public async void RenameGroupAsync(string groupId, string name, Action<bool> act)
        {
            string renameUrl = GlobalData.Host + "/api/memberGroup/rename";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(renameUrl, Heads(), new { id = groupId, name = name });
            DataRequestAdapter.ResponseInfo(response, ok =>
            {
                if (ok)
                {
                    act?.Invoke(true);
                }
            });
        }

        /// <summary>
        /// Puts the user's new avatar into the member list shown; the list is replaced so its
        /// tiles are drawn again.
        /// </summary>
        public void UpdateUserAvatar()
        {
            if (MemberDetails == null)
            {
                return;
            }
            foreach (ContactDetail cd in MemberDetails.Where(m => m.ID == GlobalData.UserDetailInfo.id))
            {
                cd.HeadImg = GlobalData.UserDetailInfo.headImg;
            }
            MemberDetails = new ObservableCollection<ContactDetail>(MemberDetails);
        }
    }
}
