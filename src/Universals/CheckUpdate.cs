using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MeetingBar.Universals
{
    public class CheckUpdate
    {
        /// <summary>
        /// Callers cannot await this async void method. needUpdate runs only after a response
        /// parses; if parsing or conversion throws, it is not called at all.
        /// </summary>
        public static async void CheckUpdateInfo(Action<bool> needUpdate = null)
        {
            bool need = false;
            string versionUrl = GlobalData.Host + "/api/app/version/new";
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["token"] = "";
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic["platform"] = "windows";
            string response = await DataRequestAdapter.HttpGetDataAsync(versionUrl,headers,paramDic);
            try
            {
                JToken tokenData = JToken.Parse(response);
                // The server reports success in head.code, which is compared as the lower-cased
                // string "200".
                string errorCode = tokenData["head"]["code"].ToObject<string>().ToLower();
                if (errorCode == "200")
                {
                    //1.获取当前版本
                    var currentVersion = Application.ResourceAssembly.GetName().Version;
                    var versionStr = tokenData["body"]["version"].ToObject<string>().ToLower();
                    //2.比较新版本号是否大于当前版本号
                    if (!string.IsNullOrEmpty(versionStr))
                    {
                        // A malformed version string throws here and ends in the catch below, so
                        // needUpdate is not called.
                        var newVersion = new Version(versionStr);
                        // Versions compare part by part, so 1.10.0 is greater than 1.9.5. Parts
                        // that are not given count as lower than 0, so "1.2.3" is less than an
                        // assembly version of 1.2.3.0.
                        if (newVersion > currentVersion)
                        {
                            need = true;
                        }
                        else
                        {
                            need = false;
                        }
                    }
                    else
                    {
                        need = false;
                    }
                }
                else
                {
                    need = false;
                }

                needUpdate?.Invoke(need);
            }
            catch (Exception)
            {
            }
        }
    }
}
