using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.Universals.DBQuery;
using MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// The contact shown on the contact card, and the address-book entries added, renamed and
    /// deleted on the service (by area code and mobile) and in the local database (by ID).
    /// </summary>
    public class ContactCardViewModel : ViewModelBase
    {
        private ContactDetail contactDetailInfo;
        /// <summary>
        /// The entry of the contact list itself, so the list can remove it by reference.
        /// </summary>
        public ContactDetail ContactDetailInfo
        {
            get { return contactDetailInfo; }
            set
            {
                contactDetailInfo = value;
                RaisePropertyChanged(() => ContactDetailInfo);
            }
        }

        private static Dictionary<string, string> Heads()
        {
            return new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            };
        }

        public void GetContact(string id, ObservableCollection<ContactDetail> contacts)
        {
            ContactDetailInfo = contacts?.FirstOrDefault(c => c.ID == id);
        }

        /// <summary>
        /// Adds the user with this area code and mobile to the address book; act gets the new
        /// contact, or null when the service refused.
        /// </summary>
        public async void AddContactAsync(string areaCode, string mobile, string nickName, Action<ContactDetail> act)
        {
            string addUrl = GlobalData.Host + "/api/addressBook/add";
            ContactDetail cd = await DataRequestAdapter.HttpPostRequestDataAsync<ContactDetail>(addUrl, Heads(),
                new { areaCode = areaCode, mobile = mobile, nickName = nickName });
            act?.Invoke(cd);
        }

        public async void UpdateContactAsync(string areaCode, string mobile, string newName, Action<bool> act)
        {
            string updateUrl = GlobalData.Host + "/api/addressBook/update";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(updateUrl, Heads(),
                new { areaCode = areaCode, mobile = mobile, nickName = newName });
            DataRequestAdapter.ResponseInfo(response, act);
        }

        public async void DeleteContactAsync(string areaCode, string mobile, Action<bool> act)
        {
            string deleteUrl = GlobalData.Host + "/api/addressBook/delete";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl, Heads(),
                new { areaCode = areaCode, mobile = mobile });
            DataRequestAdapter.ResponseInfo(response, act);
        }

        public void UpdateContactFromDb(string id, string newName, string newTag)
        {
            ContactInfoData cid = new ContactInfoData();
            cid.UpdateNickName(id, newName, newTag);
            cid.Dispose();
        }

        public void DeleteContactFromDb(string id)
        {
            ContactInfoData cid = new ContactInfoData();
            cid.DeleteContactInfo(id);
            cid.Dispose();
        }
    }
}
