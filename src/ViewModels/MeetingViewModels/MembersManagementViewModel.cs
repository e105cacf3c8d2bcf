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
    /// The member pickers' lists: the user's contacts, the chosen members and this session's picks;
    /// and the adding and removing of a group's members on the server.
    /// </summary>
    public class MembersManagementViewModel : ViewModelBase
    {
        private static readonly object _lock = new object();
        private static MembersManagementViewModel instance = null;

        internal static MembersManagementViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new MembersManagementViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private ObservableCollection<ContactDetail> contactDetails = new ObservableCollection<ContactDetail>();
        public ObservableCollection<ContactDetail> ContactDetails
        {
            get { return contactDetails; }
            set
            {
                contactDetails = value;
                RaisePropertyChanged(() => ContactDetails);
            }
        }

        private ObservableCollection<ContactDetail> selectContacts = new ObservableCollection<ContactDetail>();
        public ObservableCollection<ContactDetail> SelectContacts
        {
            get { return selectContacts; }
            set
            {
                selectContacts = value;
                RaisePropertyChanged(() => SelectContacts);
            }
        }

        private ObservableCollection<ContactDetail> tempContacts = new ObservableCollection<ContactDetail>();
        public ObservableCollection<ContactDetail> TempContacts
        {
            get { return tempContacts; }
            set
            {
                tempContacts = value;
                RaisePropertyChanged(() => TempContacts);
            }
        }

        /// <summary>
        /// Fills ContactDetails from the address book (loaded first when the contacts tab has not
        /// loaded it), then calls act.
        /// </summary>
        public void GetContactDetails(Action act = null)
        {
            ContactsViewModel cvm = ContactsViewModel.Instance;
            if (cvm.ContactDetails != null && cvm.ContactDetails.Count > 0)
            {
                ContactDetails = new ObservableCollection<ContactDetail>(cvm.ContactDetails);
                act?.Invoke();
            }
            else
            {
                cvm.GetContactsDetailAsync(count =>
                {
                    ContactDetails = new ObservableCollection<ContactDetail>(cvm.ContactDetails);
                    act?.Invoke();
                });
            }
        }

        /// <summary>
        /// Empty text gives ContactDetails itself; otherwise the contacts whose nickname or mobile
        /// holds the text, or whose tag is the upper-cased text.
        /// </summary>
        public ObservableCollection<ContactDetail> SearchContacts(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return ContactDetails;
            }
            return new ObservableCollection<ContactDetail>(ContactDetails.Where(cd =>
                (cd.NickName != null && cd.NickName.Contains(txt))
                || (cd.GroupTag != null && cd.GroupTag.Equals(txt.ToUpper()))
                || (cd.Mobile != null && cd.Mobile.Contains(txt))));
        }

        public void AddGroupMembersAsync(string groupId, List<string> ids, Action<bool> act = null)
        {
            PostGroupMembersAsync("/api/memberGroupMember/add", groupId, ids, act);
        }

        public void DeleteGroupMembersAsync(string groupId, List<string> ids, Action<bool> act = null)
        {
            PostGroupMembersAsync("/api/memberGroupMember/batch/delete", groupId, ids, act);
        }

        /// <summary>
        /// Posts the group's member ids to path; act(true) runs only when the service accepted them.
        /// </summary>
        private async void PostGroupMembersAsync(string path, string groupId, List<string> ids, Action<bool> act)
        {
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(GlobalData.Host + path, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            }, new { groupId = groupId, ids = ids });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, ok =>
                {
                    if (ok)
                    {
                        act?.Invoke(true);
                    }
                });
            }
        }
    }
}
