using MeetingBar.Universals;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// The address of the service's web pages (help and the like), without a trailing "/".
    /// </summary>
    public class WebDomainViewModel
    {
        private static WebDomainViewModel instance;
        public static WebDomainViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WebDomainViewModel();
                }
                return instance;
            }
        }

        public async void GetWebDomainAsync(Action<string> act)
        {
            var headers = new Dictionary<string, string> { ["token"] = GlobalData.Account?.token ?? "" };
            JObject body = await DataRequestAdapter.HttpGetDataAsync<JObject>(GlobalData.Host + "/api/web/domain", headers);
            if (body != null)
            {
                act?.Invoke(body["domain"].ToObject<string>().TrimEnd('/'));
            }
        }
    }
}
