using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using System;
using System.Collections.Generic;

namespace MeetingBar.ViewModels
{
    /// <summary>
    /// The service's versions of the user's address book and groups. A version that differs from
    /// GlobalData.ContentVersionInfo means that list changed on the server and is loaded again.
    /// </summary>
    public static class GeneralContentVersion
    {
        /// <summary>
        /// act runs only when the versions arrive.
        /// </summary>
        public static async void GetContentVersion(Action<ContentVersion> act)
        {
            string versionUrl = GlobalData.Host + "/api/contentVersion/detail";
            ContentVersion version = await DataRequestAdapter.HttpGetDataAsync<ContentVersion>(versionUrl, new Dictionary<string, string>()
            {
                { "token", GlobalData.Account.token }
            });
            if (version != null)
            {
                act?.Invoke(version);
            }
        }
    }
}
