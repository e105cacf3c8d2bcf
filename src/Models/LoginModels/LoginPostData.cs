using MeetingBar.Universals;

namespace MeetingBar.Models.LoginModels
{
    /// <summary>
    /// The body of POST /api/v2/login, serialized with these member names.
    /// </summary>
    public class LoginPostData
    {
        public string timestamp { get; set; }
        public string areaCode { get; set; }
        public string mobile { get; set; }
        /// <summary>
        /// Lower-hex md5 of the typed password.
        /// </summary>
        public string password { get; set; }
        public string signature { get; set; }
        /// <summary>
        /// The protocol version that DataRequestAdapter also sends as the versionId header.
        /// </summary>
        public string versionId { get; set; } = "1.0.0";

        /// <summary>
        /// Lower-hex md5 of the other fields as "key=value" pairs in key order, joined by "&amp;". It
        /// reads the fields, so it is called after they are set.
        /// </summary>
        public string SetSignature()
        {
            return CryptoService.GetMd5Hash("areaCode=" + areaCode + "&mobile=" + mobile + "&password=" + password
                + "&timestamp=" + timestamp + "&versionId=" + versionId);
        }
    }
}
