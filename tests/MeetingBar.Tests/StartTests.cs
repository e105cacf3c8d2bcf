using MeetingBar.Models.LoginModels;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace MeetingBar.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoginBodyIsSignedOverItsFields()
        {
            var lpd = new LoginPostData { timestamp = "16000000000000000", areaCode = "86", mobile = "13800000001", password = "e10adc3949ba59abbe56e057f20f883e" };
            string expected;
            using (var md5 = MD5.Create())
            {
                expected = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(
                    "areaCode=86&mobile=13800000001&password=e10adc3949ba59abbe56e057f20f883e&timestamp=16000000000000000&versionId=1.0.0")))
                    .Replace("-", "").ToLowerInvariant();
            }
            lpd.signature = lpd.SetSignature();
            Assert.Equal(expected, lpd.signature);

            // The service reads the body under these names.
            var body = JObject.FromObject(lpd);
            Assert.Equal("13800000001", (string)body["mobile"]);
            Assert.Equal(expected, (string)body["signature"]);
            Assert.Equal("1.0.0", (string)body["versionId"]);

            lpd.password = "00000000000000000000000000000000";
            Assert.NotEqual(expected, lpd.SetSignature());
        }
    }
}
