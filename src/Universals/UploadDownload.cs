using MeetingBar.Models.FileModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MeetingBar.Universals
{
    /// <summary>
    /// What an uploaded file is for; sent to the server as the query value "mode".
    /// </summary>
    public enum ModeType
    {
        normal,
        headImg,
        logo,
        member
    }

    public static class UploadDownload
    {
        /// <summary>
        /// Uploads the file to POST /api/file/upload?mode=... and calls back with the stored file. The call
        /// back runs on the caller's thread, and only on success; failures show the server's message.
        /// </summary>
        public static async void UploadFileAsync(string filePath, ModeType mode, Action<FileDetail> act)
        {
            string url = GlobalData.Host + "/api/file/upload?mode=" + mode;
            var headers = new Dictionary<string, string> { ["token"] = GlobalData.Account?.token ?? "" };
            string response = await DataRequestAdapter.PostUploadFileAsync(url, headers, filePath);
            DataRequestAdapter.ResponseInfo(response, (ok) =>
            {
                if (ok)
                {
                    act?.Invoke(JToken.Parse(response)["body"].ToObject<FileDetail>());
                }
            });
        }
    }
}
