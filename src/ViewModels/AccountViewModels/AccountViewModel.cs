using MeetingBar.Universals;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace MeetingBar.ViewModels.AccountViewModels
{
    /// <summary>
    /// The account's service calls: SMS codes and their countdown, register, password reset and change,
    /// change of mobile, name and position. Each callback gets true on success; a failure shows the
    /// service's message (DataRequestAdapter.ResponseInfo) and gets false.
    /// </summary>
    public class AccountViewModel
    {
        private static AccountViewModel instance;
        public static AccountViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccountViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Seconds before another SMS code can be asked for.
        /// </summary>
        private const int CodeInterval = 60;
        private DispatcherTimer timer;

        #region 验证码
        //注册验证码
        public void GetRegisterCode(string areaCode, string mobile, Action<bool> act = null)
        {
            SendCode("register", areaCode, mobile, act);
        }

        //忘记密码验证码
        public void GetForgetCodeAsync(string areaCode, string mobile, Action<bool> act = null)
        {
            SendCode("password", areaCode, mobile, act);
        }

        //修改密码验证码
        public void GetVerificationCode(string areaCode, string mobile, Action<bool> act = null)
        {
            SendCode("password", areaCode, mobile, act);
        }

        //更换手机号验证码（发往新手机号）
        public void GetUpdateMobileCode(string areaCode, string mobile, Action<bool> act = null)
        {
            SendCode("mobile", areaCode, mobile, act);
        }

        private void SendCode(string type, string areaCode, string mobile, Action<bool> act)
        {
            Post("/api/sms/send", new { areaCode = areaCode, mobile = mobile, type = type }, act);
        }

        /// <summary>
        /// Counts down from 60: tick gets the seconds left, once at once and then every second, and end
        /// runs when it reaches 0. A new countdown replaces a running one.
        /// </summary>
        public void StartTimer(Action<int> tick, Action<bool> end)
        {
            timer?.Stop();
            int left = CodeInterval;
            tick?.Invoke(left);
            var t = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            t.Tick += (s, e) =>
            {
                left--;
                if (left > 0)
                {
                    tick?.Invoke(left);
                }
                else
                {
                    t.Stop();
                    end?.Invoke(true);
                }
            };
            timer = t;
            t.Start();
        }
        #endregion

        #region 账号
        //注册
        public void UserRegisterAsync(string areaCode, string mobile, string code, string pwd, Action<bool> act = null)
        {
            Post("/api/member/register", new { areaCode = areaCode, mobile = mobile, code = code, password = CryptoService.GetMd5Hash(pwd) }, act);
        }

        //忘记密码
        public void ForgetPasswordAsync(string areaCode, string mobile, string code, string pwd, Action<bool> act = null)
        {
            Post("/api/member/password/reset", new { areaCode = areaCode, mobile = mobile, code = code, password = CryptoService.GetMd5Hash(pwd) }, act);
        }

        //修改密码：当前账号的手机号收到的验证码
        public void ResetPwd(string code, string pwd, Action<bool> act = null)
        {
            ForgetPasswordAsync(GlobalData.Account.areaCode, GlobalData.Account.mobile, code, pwd, act);
        }

        //更换手机号
        public void UpdateMobileAsync(string areaCode, string mobile, string code, Action<bool> act = null)
        {
            Post("/api/member/mobile/update", new { areaCode = areaCode, mobile = mobile, code = code }, act);
        }

        /// <summary>
        /// A null value leaves that field as it is.
        /// </summary>
        public void UpdateUserInfoAsync(string name, string position, string headImg, Action<bool> act = null)
        {
            Post("/api/member/update", new { realName = name, position = position, headImg = headImg }, act);
        }
        #endregion

        private async void Post(string path, object data, Action<bool> act)
        {
            var headers = new Dictionary<string, string> { ["token"] = GlobalData.Account?.token ?? "" };
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(GlobalData.Host + path, headers, data);
            DataRequestAdapter.ResponseInfo(response, act);
        }
    }
}
