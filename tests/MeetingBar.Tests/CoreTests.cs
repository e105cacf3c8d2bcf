using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.Universals.DBQuery;
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MeetingBar.Tests
{
    public class CoreTests
    {
        [Fact]
        public void RememberedPasswordRoundTripsAndLoginHashIsLowerHexMd5()
        {
            // LoginMain stores Encrypt(ConvertStringToHex(pwd)) and reads it back the other way.
            string stored = CryptoService.Encrypt(CryptoService.ConvertStringToHex("päss 密码"));
            Assert.NotEqual(CryptoService.ConvertStringToHex("päss 密码"), stored);
            Assert.Equal("päss 密码", CryptoService.ConvertHexToString(CryptoService.Decrypt(stored)));
            Assert.Equal("41E5AF86", CryptoService.ConvertStringToHex("A密"));
            Assert.Equal("", CryptoService.Encrypt(""));
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", CryptoService.GetMd5Hash("123456"));
        }

        [Fact]
        public void FileSizesAndTypes()
        {
            Assert.Equal(500.0.ToString("F2") + "B", FileOperations.GetFileSize(500));
            Assert.Equal(1.5.ToString("F2") + "KB", FileOperations.GetFileSize(1536));
            Assert.Equal(1.0.ToString("F2") + "GB", FileOperations.GetFileSize(1024.0 * 1024 * 1024));
            Assert.Equal("ppt", FileOperations.GetFileType(@"C:\a\Plan.PPTX"));
            Assert.Equal("image", FileOperations.GetFileType("x.png"));
            Assert.Equal("other", FileOperations.GetFileType("x.zip"));
        }

        [Fact]
        public void IndexLetterFromPinyinOrLatinElseHash()
        {
            Assert.Equal("Z", ContactsViewModel.GetFirstLetterByPinyin("张三"));
            Assert.Equal("L", ContactsViewModel.GetFirstLetterByPinyin("李"));
            Assert.Equal("A", ContactsViewModel.GetFirstLetterByPinyin("alice"));
            Assert.Equal("#", ContactsViewModel.GetFirstLetterByPinyin("1abc"));
            Assert.Equal("#", ContactsViewModel.GetFirstLetterByPinyin(""));
            Assert.Equal("#", ContactsViewModel.GetFirstLetterByPinyin(null));
        }

        [Fact]
        public void MobileAndPasswordChecks()
        {
            Assert.True(VerifyInfo.VerifyMobile("13812345678", "86"));
            Assert.False(VerifyInfo.VerifyMobile("1381234567", "86"));
            Assert.False(VerifyInfo.VerifyMobile("23812345678", "86"));
            Assert.True(VerifyInfo.VerifyMobile("61234567", "852"));
            Assert.False(VerifyInfo.VerifyMobile("13812345678", "852"));
            Assert.False(VerifyInfo.VerifyMobile("", "86"));
            Assert.True(VerifyInfo.VerifyPwd("abc123"));
            Assert.False(VerifyInfo.VerifyPwd("abc12"));
            Assert.False(VerifyInfo.VerifyPwd("abc 123"));
            Assert.False(VerifyInfo.VerifyPwd(null));
        }

        [Fact]
        public void QrCodeIsDrawnThirtyPixelsPerModule()
        {
            string path = QRCode.BuildQrCode("hello", "test-" + Guid.NewGuid().ToString("N"));
            byte[] png = File.ReadAllBytes(path);
            File.Delete(path);
            // A version 1 code has 21 modules a side; IHDR holds the width and height big-endian at 16 and 20.
            Assert.Equal(21 * 30, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
            Assert.Equal(21 * 30, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
        }

        [Fact]
        public void LocalContactsAndStartUserRoundTrip()
        {
            string id = Guid.NewGuid().ToString("N");
            var cid = new ContactInfoData();
            cid.InsertContactInfo(new ContactDetail { ID = id, NickName = "老王", RealName = "王五", Mobile = "13800000000", GroupTag = "L" });
            cid.UpdateNickName(id, "Wang", "W");
            cid.Dispose();
            cid = new ContactInfoData();
            var cd = cid.GetContactDetails().Single(c => c.ID == id);
            cid.Dispose();
            Assert.Equal(new[] { "Wang", "W", "王五", "13800000000" }, new[] { cd.NickName, cd.GroupTag, cd.RealName, cd.Mobile });

            var su = new StartUser();
            su.GetStartUserInfo();
            string oldAccount = su.Account, oldPwd = su.Pwd;
            su.InsertUser("13812345678", "secret");
            su.Dispose();
            su = new StartUser();
            su.GetStartUserInfo();
            Assert.Equal("13812345678", su.Account);
            Assert.Equal("secret", su.Pwd);
            if (oldAccount != null) su.InsertUser(oldAccount, oldPwd);
            su.Dispose();
        }

        private class Request
        {
            public string Method, Path, ContentType;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Query = new Dictionary<string, string>();
            public byte[] Body;
        }

        /// <summary>
        /// Serves count requests one after another on 127.0.0.1 (a plain socket, each answered with
        /// Connection: close) and hands each to handle, which returns the response body. Awaiting served
        /// rethrows what handle threw.
        /// </summary>
        private static string Serve(Func<Request, string> handle, out Task served, int count = 1)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            served = Task.Run(() =>
            {
                for (int i = 0; i < count; i++)
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var req = new Request();
                    string[] first = ReadLine(stream).Split(' ');
                    req.Method = first[0];
                    req.Path = first[1].Split('?')[0];
                    if (first[1].Contains("?"))
                        foreach (var kv in first[1].Split('?')[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                            req.Query[kv.Split('=')[0]] = kv.Substring(kv.IndexOf('=') + 1);
                    for (string line; (line = ReadLine(stream)) != "";)
                        req.Headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                    req.Headers.TryGetValue("Content-Type", out req.ContentType);
                    if (req.Headers.ContainsKey("Expect"))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    var body = new MemoryStream();
                    if (req.Headers.TryGetValue("Content-Length", out string length))
                        for (int n = int.Parse(length); n > 0; n--) body.WriteByte((byte)stream.ReadByte());
                    req.Body = body.ToArray();
                    Exception error = null;
                    string text = "";
                    try { text = handle(req); }
                    catch (Exception ex) { error = ex; }
                    var bytes = Encoding.UTF8.GetBytes(text);
                    Write(stream, "HTTP/1.1 " + (error == null ? "200 OK" : "500 Error") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                    if (i == count - 1) listener.Stop();
                    if (error != null) throw error;
                }
            });
            return prefix;
        }

        private static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            for (int b; (b = stream.ReadByte()) != '\n';) line.Add((byte)b);
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ClosedUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/api/x";
        }

        [Fact]
        public async Task GetSendsHeadersAndQueryAndReportsErrors()
        {
            Task served;
            string url = Serve(req =>
            {
                Assert.Equal("GET", req.Method);
                Assert.Equal("tok", req.Headers["token"]);
                Assert.Equal("1.0.0", req.Headers["versionId"]);
                Assert.NotNull(req.Headers["timestamp"]);
                Assert.Equal("5", req.Query["id"]);
                Assert.Equal("1.0.0", req.Query["versionId"]);
                return "{\"head\":{\"code\":\"200\"}}";
            }, out served);
            var headers = new Dictionary<string, string> { ["token"] = "tok" };
            string result = await DataRequestAdapter.HttpGetDataAsync(url + "api/member/detail", headers, new Dictionary<string, string> { ["id"] = "5" });
            await served;
            Assert.Equal("{\"head\":{\"code\":\"200\"}}", result);
            Assert.StartsWith("error:", await DataRequestAdapter.HttpGetDataAsync(ClosedUrl()));
        }

        [Fact]
        public async Task PostSendsJsonAndGivesEmptyOnFailure()
        {
            Task served;
            string url = Serve(req =>
            {
                Assert.Equal("POST", req.Method);
                Assert.StartsWith("application/json", req.ContentType);
                Assert.Equal("tok", req.Headers["token"]);
                Assert.Equal("{\"id\":\"g1\",\"ids\":[\"a\",\"b\"]}", Encoding.UTF8.GetString(req.Body));
                return "ok";
            }, out served, 3);
            // A host takes two connections at a time, so a third post waits for good on a response left open.
            for (int i = 0; i < 3; i++)
            {
                var post = DataRequestAdapter.HttpPostRequestDataAsync(url + "api/memberGroup/delete",
                    new Dictionary<string, string> { ["token"] = "tok" }, new { id = "g1", ids = new[] { "a", "b" } });
                Assert.Same(post, await Task.WhenAny(post, Task.Delay(10000)));
                Assert.Equal("ok", await post);
            }
            await served;
            Assert.Equal("", await DataRequestAdapter.HttpPostRequestDataAsync(ClosedUrl(), null, new { id = 1 }));
        }

        [Fact]
        public async Task UploadSendsTheFileAsMultipartAndDownloadSavesIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "notes.txt");
            File.WriteAllText(file, "file content 文件");

            Task served;
            string url = Serve(req =>
            {
                Assert.StartsWith("multipart/form-data", req.ContentType);
                Assert.Equal("tok", req.Headers["token"]);
                string text = Encoding.UTF8.GetString(req.Body);
                Assert.Contains("name=\"file\"; filename=\"notes.txt\"", text);
                Assert.Contains("file content 文件", text);
                return "{\"head\":{\"code\":\"200\"},\"body\":{\"filePath\":\"x\"}}";
            }, out served);
            string result = await DataRequestAdapter.PostUploadFileAsync(url + "api/file/upload?mode=member", new Dictionary<string, string> { ["token"] = "tok" }, file);
            await served;
            Assert.Equal("{\"head\":{\"code\":\"200\"},\"body\":{\"filePath\":\"x\"}}", result);
            Assert.StartsWith("Exception:", await DataRequestAdapter.PostUploadFileAsync(url, null, Path.Combine(dir, "missing.txt")));

            url = Serve(req => "downloaded 内容", out served);
            var done = new TaskCompletionSource<bool>();
            string saved = Path.Combine(dir, "saved.txt");
            DataRequestAdapter.DownloadFileAsync(url + "files/a.txt", saved, p => { }, ok => done.TrySetResult(ok));
            Assert.True(await done.Task);
            await served;
            Assert.Equal("downloaded 内容", File.ReadAllText(saved));

            // A server error and a closed port are reported as failed downloads, by both overloads.
            url = Serve(req => throw new FileNotFoundException(req.Path), out served);
            var missing = new TaskCompletionSource<bool>();
            DataRequestAdapter.DownloadFileAsync(url + "files/missing.txt", Path.Combine(dir, "missing.txt"), p => { }, ok => missing.TrySetResult(ok));
            Assert.False(await missing.Task);
            await Assert.ThrowsAsync<FileNotFoundException>(() => served);
            var refused = new TaskCompletionSource<bool>();
            DataRequestAdapter.DownloadFileAsync(ClosedUrl(), Path.Combine(dir, "refused.txt"), (ok, name) => refused.TrySetResult(ok));
            Assert.False(await refused.Task);
            Directory.Delete(dir, true);
        }
    }
}
