using System.Text.RegularExpressions;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Input checks before a request is sent; they show no message.
    /// </summary>
    public static class VerifyInfo
    {
        /// <summary>
        /// A mobile number for its calling code: 86 mainland (11 digits starting with 1), 852 Hong Kong and
        /// 853 Macao (8 digits), 886 Taiwan (9 digits starting with 9, or 10 with a leading 0); other codes 5 to 15 digits.
        /// </summary>
        public static bool VerifyMobile(string mobile, string areaCode)
        {
            if (string.IsNullOrEmpty(mobile)) return false;
            string pattern;
            switch (areaCode)
            {
                case "86": pattern = @"^1\d{10}$"; break;
                case "852":
                case "853": pattern = @"^\d{8}$"; break;
                case "886": pattern = @"^0?9\d{8}$"; break;
                default: pattern = @"^\d{5,15}$"; break;
            }
            return Regex.IsMatch(mobile, pattern);
        }

        /// <summary>
        /// A password of 6 to 16 characters without spaces.
        /// </summary>
        public static bool VerifyPwd(string pwd)
        {
            return !string.IsNullOrEmpty(pwd) && Regex.IsMatch(pwd, @"^\S{6,16}$");
        }
    }
}
