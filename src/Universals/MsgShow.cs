using System.Windows;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Input hints in the current language.
    /// </summary>
    public static class MsgShow
    {
        public static string InputPassword { get { return Text("ResInputPassword"); } }

        public static string InputCorrectPassword { get { return Text("ResInputCorrectPassword"); } }

        private static string Text(string key)
        {
            return Application.Current.TryFindResource(key)?.ToString() ?? key;
        }
    }

    /// <summary>
    /// Format checks of typed values.
    /// </summary>
    public static class RegExp
    {
        /// <summary>
        /// The password rule of VerifyInfo: 6 to 16 characters without spaces.
        /// </summary>
        public static bool VerifyPwd(string pwd)
        {
            return VerifyInfo.VerifyPwd(pwd);
        }
    }
}
