using MeetingBar.Models.LoginModels;
using MeetingBar.Universals;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MeetingBar.ViewModels.LoginViewModels
{
    /// <summary>
    /// A QR sign-in session of the service (GET /api/qrCode/create, state, login); its id is kept in
    /// GlobalData.QrSessionID. Callbacks run only when the service answered with success.
    /// </summary>
    public class QrCodeViewModel
    {
        protected virtual string QrType { get { return "app"; } }

        /// <summary>
        /// act gets the URL of the QR image, which carries a query string.
        /// </summary>
        public async void GetQrCodeAsync(Action<string> act)
        {
            var qr = await Get("/api/qrCode/create?type=" + QrType);
            if (qr != null)
            {
                GlobalData.QrSessionID = qr["id"].ToObject<string>();
                act?.Invoke(qr["url"].ToObject<string>());
            }
        }

        /// <summary>
        /// act gets "1" waiting for a scan, "2" confirmed on the phone, "3" used, "4" expired.
        /// </summary>
        public async void GetQrCodeStateAsync(Action<string> act)
        {
            var qr = await Get("/api/qrCode/state?id=" + GlobalData.QrSessionID);
            if (qr != null)
            {
                act?.Invoke(qr["state"].ToObject<string>());
            }
        }

        /// <summary>
        /// Signs in with the confirmed session: GlobalData.Account is set and act gets true.
        /// </summary>
        public async void QrCodeLoginInfoAsync(Action<bool> act)
        {
            var headers = new Dictionary<string, string> { ["token"] = "" };
            var account = await DataRequestAdapter.HttpGetDataAsync<UserAccount>(GlobalData.Host + "/api/qrCode/login?id=" + GlobalData.QrSessionID, headers);
            if (account != null)
            {
                GlobalData.Account = account;
            }
            act?.Invoke(account != null);
        }

        private static Task<JObject> Get(string path)
        {
            var headers = new Dictionary<string, string> { ["token"] = "" };
            return DataRequestAdapter.HttpGetDataAsync<JObject>(GlobalData.Host + path, headers);
        }
    }
}
