using MeetingBar.Models.LoginModels;
using MeetingBar.Universals;
using System;
using System.Collections.Generic;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    public class UserDetailViewModel
    {
        /// <summary>
        /// A member's profile; an empty id asks for the signed-in user's own. act runs only with a
        /// result.
        /// </summary>
        public async void GetUserDetailAsync(string id, Action<UserDetail> act)
        {
            string url = GlobalData.Host + (string.IsNullOrEmpty(id) ? "/api/member/info" : "/api/member/detail?id=" + id);
            var headers = new Dictionary<string, string> { ["token"] = GlobalData.Account.token };
            UserDetail user = await DataRequestAdapter.HttpGetDataAsync<UserDetail>(url, headers);
            if (user != null)
            {
                act?.Invoke(user);
            }
        }
    }
}
