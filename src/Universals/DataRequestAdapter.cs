/*
 * Wraps HttpWebRequest and WebClient in task-returning GET, POST, upload and download helpers for
 * a JSON server whose replies carry a head object (code, msg) and a body. The typed GET and POST
 * variants deserialize body when head.code is "200". For other codes they switch to the WPF
 * dispatcher and either raise Relogin or show a message looked up in WebResponseCodeInfo by
 * GlobalData.LanguageCode. The string variants hand back raw text, which ResponseInfo can
 * interpret afterwards. Query strings and headers both pass through a step that writes versionId
 * and timestamp into the caller's own dictionary. Most failures come back as default values or
 * prefixed error strings instead of exceptions.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MeetingBar.Models.LoginModels;
using MeetingBar.Views;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using MeetingBar.Models.MeetingModels;

namespace MeetingBar.Universals
{
    /// <summary>
    /// 视频会议数据请求
    /// </summary>
    public class DataRequestAdapter
    {
        /// <summary>
        /// Only warns the user. It returns nothing and doesn't stop the caller, so callers decide
        /// on their own whether to go on.
        /// </summary>
        public static void CheckNetState()
        {
            if (!Netstat.NetConnected())
            {
                InfoBox.Show("当前网络不可用，请检查网络状态！", "提示", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// 重新登录
        /// </summary>
        public static event EventHandler Relogin;

        #region Http_Get

        /// <summary>
        /// Returns one of three things: the raw response body, the status description when the
        /// status isn't OK, or "error:" plus the exception message. Callers can tell a failure from
        /// data only by looking at the text.
        /// </summary>
        public static Task<string> HttpGetDataAsync(string url, Dictionary<string, string> headers = null, Dictionary<string, string> dic = null)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (dic != null)
                    {
                        // RequestParams adds versionId and timestamp to dic itself, so the
                        // caller's dictionary changes. The trailing "&" stays at the end of the
                        // URL.
                        url += "?" + RequestParams(dic);
                    }
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    if (headers != null)
                    {
                        request.Headers = SetHeaders(headers); //http头
                    }
                    // Removing before adding keeps this process-wide callback registered once,
                    // however many requests run. Removing a handler that isn't there does nothing.
                    // The callback then applies to every HttpWebRequest in the process, not just
                    // this one.
                    ServicePointManager.ServerCertificateValidationCallback -= RemoteCertificateValidate;
                    ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;

                    HttpWebResponse webResponse;
                    try
                    {
                        // GetResponse throws WebException for protocol errors such as 4xx and 5xx
                        // replies, and the catch below turns that into an "error:" string.
                        webResponse = (HttpWebResponse)request.GetResponse();
                        if (webResponse.StatusCode != HttpStatusCode.OK)
                        {
                            webResponse.Close();
                            return webResponse.StatusDescription;
                        }

                    }
                    catch (Exception ex)
                    {
                        return "error:" + ex.Message;
                    }

                    var responseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                    webResponse.Close();
                    request.Abort();
                    return responseString;
                }
                catch (Exception exst)
                {
                    return "error:" + exst.Message;
                }
            });
        }

        /// <summary>
        /// Returns body deserialized into T only when head.code is "200". Every other outcome gives
        /// default(T), which is null for reference types: a non-OK status, an empty body, a non-200
        /// code, or a network or parse exception. Any user message is shown before the task
        /// finishes.
        /// </summary>
        public static Task<T> HttpGetDataAsync<T>(string url, Dictionary<string, string> headers = null, Dictionary<string, string> dic = null)
            where T : new()
        {
            return Task.Run(() =>
            {
                try
                {
                    T result = default(T);
                    if (dic != null)
                    {
                        url += "?" + RequestParams(dic);
                    }
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    if (headers != null)
                    {
                        request.Headers = SetHeaders(headers); //http头
                    }
                    ServicePointManager.ServerCertificateValidationCallback -= RemoteCertificateValidate;
                    ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;
                    HttpWebResponse webResponse;
                    try
                    {
                        webResponse = (HttpWebResponse)request.GetResponse();
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            var responseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                            if (!string.IsNullOrEmpty(responseString))
                            {
                                var tokenData = JToken.Parse(responseString);
                                // Codes are compared as lowercase strings. A missing head or code
                                // throws, and the inner catch turns that into default(T).
                                string errorCode = tokenData["head"]["code"].ToObject<string>().ToLower();
                                if (errorCode == "200")
                                {
                                    result = tokenData["body"].ToObject<T>();
                                }
                                else
                                {
                                    // Dispatcher.Invoke runs the handler on the UI thread and
                                    // blocks this worker until it returns, so the task completes
                                    // only afterwards. Exceptions inside the handler are swallowed
                                    // by its empty catch.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            if (errorCode == "200004")
                                            {
                                                // Relogin is raised with a null sender and null
                                                // args, and no message box is shown for this code.
                                                Relogin?.Invoke(null, null);
                                            }
                                            else
                                            {
                                                if (WebResponseCodeInfo.CodeInfos.Keys.Contains(errorCode))
                                                {
                                                    // CodeInfos entries are indexed by language:
                                                    // LanguageCode "1" gives index 0, "2" gives index 1,
                                                    // and "0" is clamped to 0. A non-numeric
                                                    // LanguageCode makes int.Parse throw; the empty
                                                    // catch swallows it and nothing is shown.
                                                    var languageId = int.Parse(GlobalData.LanguageCode) - 1;
                                                    if (languageId < 0)
                                                    {
                                                        languageId = 0;
                                                    }
                                                    string errorMsg = WebResponseCodeInfo.CodeInfos[errorCode][languageId];
                                                    InfoBox.Show(errorMsg, "提示", MessageBoxButton.OK);
                                                }
                                                else
                                                {
                                                    InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(), "提示", MessageBoxButton.OK);
                                                }
                                            }

                                        }
                                        catch
                                        {

                                        }

                                    });
                                }
                            }
                            else
                            {
                                return default(T);
                            }
                        }
                        else
                        {

                            // After closing here, execution falls through to the close at the end
                            // with result still default(T).
                            webResponse.Close();
                        }

                    }
                    catch (Exception)
                    {

                        // Any failure inside the inner try, JSON errors included, ends here with
                        // default(T).
                        request.Abort();
                        webResponse = null;
                        return default(T);
                    }
                    webResponse.Close();
                    request.Abort();
                    return result;
                }
                catch (Exception)
                {

                    return default(T);
                }
            });
        }

        /// <summary>
        /// http头
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        private static WebHeaderCollection SetHeaders(Dictionary<string, string> headers)
        {
            // An empty dictionary returns null and gets no versionId or timestamp. Otherwise both
            // keys are written into the caller's dictionary, and then every pair is copied into a
            // new WebHeaderCollection.
            WebHeaderCollection webHeader = null;
            if (headers.Count > 0)
            {
                if (headers.Keys.Contains("versionId"))
                {
                    headers["versionId"] = "1.0.0";
                }
                else
                {
                    headers.Add("versionId", "1.0.0");
                }
                SetTimestamp(headers);

                webHeader = new WebHeaderCollection();
                foreach (var kv in headers)
                {
                    webHeader.Add(kv.Key, kv.Value);
                }
            }
            return webHeader;
        }


        /// <summary>
        /// 验证SSL证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cert"></param>
        /// <param name="chain"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private static bool RemoteCertificateValidate(
            object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // Accepts a certificate only when there are no SSL policy errors at all.
            return error == SslPolicyErrors.None;
        }

        /// <summary>
        /// 文字进行编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UrlEncode(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            var sb = new System.Text.StringBuilder();
            // Every UTF-8 byte is percent-encoded in lowercase hex, letters and digits included.
            // For example, "a b" becomes "%61%20%62" and "é" becomes "%c3%a9".
            byte[] byStr = System.Text.UTF8Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                sb.Append(@"%" + byStr[i].ToString("x2"));
            }

            return (sb.ToString());
        }

        /// <summary>
        /// 动态构建变量
        /// </summary>
        /// <param name="dicParams"></param>
        /// <returns></returns>
        public static string RequestParams(Dictionary<string, string> dicParams)
        {
            // Each pair is written as "key=value&", so the result always ends with "&". Example:
            // {id:"5"} gives "id=5&versionId=1.0.0&timestamp=…&". Order follows dictionary
            // enumeration. A null dictionary gives "".
            var sb = new System.Text.StringBuilder();
            if (dicParams != null)
            {
                // versionId is forced to 1.0.0 even when the caller gave another value. Because
                // the passed dictionary is modified, reusing it for a later request keeps these
                // keys.
                if (dicParams.Keys.Contains("versionId"))
                {
                    dicParams["versionId"] = "1.0.0";
                }
                else
                {
                    dicParams.Add("versionId", "1.0.0");
                }
                SetTimestamp(dicParams);
                foreach (var kv in dicParams)
                {
                    // Keys and values are written exactly as given, with no escaping.
                    sb.AppendFormat("{0}={1}&", kv.Key, kv.Value);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 请求头设置时间戳
        /// </summary>
        /// <param name="dicParams"></param>
        private static void SetTimestamp(Dictionary<string, string> dicParams)
        {
            // Errors are swallowed, which leaves the dictionary without a fresh timestamp.
            try
            {
                // The value is the number of 100-nanosecond ticks between now and the Unix epoch
                // taken as local time, so it is not in seconds or milliseconds. For example, one
                // second after the epoch gives "10000000".
                var timestamp = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).Ticks).ToString();
                if (dicParams.Keys.Contains("timestamp"))
                {
                    dicParams["timestamp"] = timestamp;
                }
                else
                {
                    dicParams.Add("timestamp", timestamp);
                }
            }
            catch
            {

            }
        }
        #endregion

        #region Http_post
        /// <summary>
        /// http  post方式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Task<T> HttpPostRequestDataAsync<T>(string url, Dictionary<string, string> headers = null
            , object obj = null) where T : new()
        {
            // Serialization runs on the calling thread before the task starts, so the body
            // reflects obj as it was at call time. A null obj sends an empty body with
            // Content-Length 0.
            string postJson = string.Empty;
            if (obj != null)
            {
                postJson = JsonConvert.SerializeObject(obj);
            }

            return Task.Run(() =>
            {
                var result = default(T);
                try
                {
                    //创建一个HTTP请求  
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    if (headers != null)
                    {
                        request.Headers = SetHeaders(headers); //http头
                    }
                    HttpWebResponse webResponse;
                    //获取请求数据的字节数组
                    var byteArray = System.Text.Encoding.UTF8.GetBytes(postJson);
                    try
                    {

                        // Method, content type and length must be set before GetRequestStream is
                        // called, and ContentLength must equal the number of bytes written.
                        request.Method = "POST";
                        request.ContentType = "application/json";
                        request.ContentLength = byteArray.Length;
                        var stream = request.GetRequestStream();
                        stream.Write(byteArray, 0, byteArray.Length);
                        webResponse = (HttpWebResponse)request.GetResponse();
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            var responseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();

                            if (!string.IsNullOrEmpty(responseString))
                            {
                                var tokenData = JToken.Parse(responseString);
                                if (tokenData["head"]["code"].ToObject<string>().ToLower() == "200")
                                {
                                    result = tokenData["body"].ToObject<T>();
                                }
                                else if (tokenData["head"]["code"].ToObject<string>().ToLower() == "320002")
                                {
                                    // msg is read on the worker before Invoke, so a missing msg
                                    // throws here and the call returns default(T).
                                    var msg = tokenData["head"]["msg"].ToObject<string>();
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        InfoBox.Show(msg, "提示", MessageBoxButton.OK);
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            // Same handling as in the GET path.
                                            var errorCode = tokenData["head"]["code"].ToObject<string>().ToLower();

                                            if (errorCode == "200004")
                                            {
                                                Relogin?.Invoke(null, null);
                                            }
                                            else
                                            {
                                                if (WebResponseCodeInfo.CodeInfos.Keys.Contains(errorCode))
                                                {
                                                    var languageId = int.Parse(GlobalData.LanguageCode) - 1;
                                                    if (languageId < 0)
                                                    {
                                                        languageId = 0;
                                                    }
                                                    string errorMsg = WebResponseCodeInfo.CodeInfos[errorCode][languageId];
                                                    InfoBox.Show(errorMsg, "提示", MessageBoxButton.OK);
                                                }
                                                else
                                                {
                                                    InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(), "提示", MessageBoxButton.OK);
                                                }
                                            }

                                        }
                                        catch (Exception)
                                        {

                                        }

                                    });
                                }
                            }
                            else
                            {
                                return default(T);
                            }
                        }
                        else
                        {
                            webResponse.Close();
                        }
                    }
                    catch (Exception)
                    {
                        request.Abort();
                        webResponse = null;
                        return default(T);
                    }

                    // Reached only on paths that didn't return early. Here result holds the body
                    // for code 200 and default(T) otherwise.
                    webResponse.Close();
                    request.Abort();
                }
                catch (Exception)
                {
                }
                return result;
            });
        }

        /// <summary>
        /// http  post方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="headers"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Task<string> HttpPostRequestDataAsync(string url, Dictionary<string, string> headers = null
           , object obj = null)
        {
            // Returns the raw response text. An empty body, a non-OK status and any exception all
            // give string.Empty, so an empty result can't tell a failure from an empty reply.
            // ResponseInfo can interpret head.code from the returned text.
            string postJson = string.Empty;
            if (obj != null)
            {
                postJson = JsonConvert.SerializeObject(obj);
            }

            return Task.Run(() =>
            {
                try
                {
                    //创建一个HTTP请求  
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    if (headers != null)
                    {
                        request.Headers = SetHeaders(headers); //http头
                    }
                    HttpWebResponse webResponse;
                    //获取请求数据的字节数组
                    var byteArray = System.Text.Encoding.UTF8.GetBytes(postJson);
                    try
                    {

                        request.Method = "POST";
                        request.ContentType = "application/json";
                        request.ContentLength = byteArray.Length;
                        var stream = request.GetRequestStream();
                        stream.Write(byteArray, 0, byteArray.Length);
                        webResponse = (HttpWebResponse)request.GetResponse();
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            var responseString = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                            webResponse.Close();
                            if (!string.IsNullOrEmpty(responseString))
                            {
                                return responseString;
                            }
                            return string.Empty;
                        }
                        else
                        {
                            webResponse.Close();
                        }
                    }
                    catch (Exception)
                    {
                        request.Abort();
                        webResponse = null;
                        return string.Empty;
                    }

                    webResponse.Close();
                    request.Abort();
                }
                catch (Exception)
                {
                }
                return string.Empty;
            });
        }
        /// <summary>
        /// 解析响应结果，失败时提示错误信息
        /// </summary>
        /// <param name="response"></param>
        /// <param name="act"></param>
        public static void ResponseInfo(string response, Action<bool> act = null)
        {
            // Unlike the typed requests, nothing here goes through the dispatcher, so it runs on
            // whichever thread calls it. A null or malformed response, or one without head.code,
            // throws inside the try and is swallowed, and then act is never called.
            try
            {
                var tokenData = JToken.Parse(response);
                var errorCode = tokenData["head"]["code"].ToObject<string>().ToLower();
                if (errorCode == "200")
                {
                    act?.Invoke(true);
                }
                else
                {
                    // act(false) runs before Relogin or any message, so the callback runs ahead of
                    // the prompt.
                    act?.Invoke(false);
                    if (errorCode == "200004")
                    {
                        Relogin?.Invoke(null, null);
                    }
                    else
                    {
                        if (WebResponseCodeInfo.CodeInfos.Keys.Contains(errorCode))
                        {
                            var languageId = int.Parse(GlobalData.LanguageCode) - 1;
                            if (languageId < 0)
                            {
                                languageId = 0;
                            }
                            string errorMsg = WebResponseCodeInfo.CodeInfos[errorCode][languageId];
                            InfoBox.Show(errorMsg, "提示", MessageBoxButton.OK);
                        }
                        else
                        {
                            InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(), "提示", MessageBoxButton.OK);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        #endregion

        #region 上传下载文件

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Task<string> PostUploadFileAsync(string url, Dictionary<string, string> headers, string filePath)
        {
            // Reads the whole file into memory first. If the file can't be read, the method
            // returns "Exception:" plus the message before any request is made.
            return Task.Run(() =>
            {
                string fileName = Path.GetFileName(filePath);
                byte[] bytes;
                try
                {
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        bytes = new byte[fileStream.Length];
                        fileStream.Read(bytes, 0, Convert.ToInt32(fileStream.Length));
                    }
                }
                catch (Exception ex)
                {
                    return "Exception:" + ex.Message;
                }

                // A fresh GUID per call makes the boundary unlikely to appear inside the file
                // bytes. It must match the boundary named in the Content-Type header set below.
                string boundary = "----------" + Guid.NewGuid();
                string newLine = "\r\n";
                const string contentType = "application/octet-stream";
                // The body is laid out as: the opening boundary line, part headers naming field
                // "file" and the file's own name, a blank line, the raw file bytes, and finally
                // the closing boundary ending in "--".
                string header = "--" + boundary + newLine
                                + "Content-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"" + newLine
                                + "Content-Type:" + contentType + newLine
                                + newLine;
                string footer = newLine + "--" + boundary + "--" + newLine;
                byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(header);
                byte[] boundaryBytes = System.Text.Encoding.UTF8.GetBytes(footer);
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    if (headers != null)
                    {
                        request.Headers = SetHeaders(headers); //http头
                    }
                    request.Method = "POST";
                    request.KeepAlive = false;
                    request.UserAgent = "pc";
                    request.CookieContainer = new CookieContainer();
                    // Timeout is in milliseconds, so 600000 is ten minutes.
                    request.Timeout = 600000;
                    request.ContentType = "multipart/form-data;boundary=" + boundary;

                    HttpWebResponse response;
                    Stream stream = request.GetRequestStream();
                    stream.Write(formItemBytes, 0, formItemBytes.Length);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    response = (HttpWebResponse)request.GetResponse();

                    // A non-OK status returns string.Empty while exceptions return prefixed text,
                    // so callers can get three kinds of result.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        response.Close();
                        return string.Empty;
                    }

                    string responStr = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    response.Close();
                    request.Abort();
                    return responStr;
                }
                catch (WebException webException)
                {

                    return "WebException:" + webException.Message;
                }
                catch (Exception ex)
                {

                    return "Exception:" + ex.Message;
                }
            });
        }


        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileUrl">文件url / 路径</param>
        /// <param name="saveFile">文件名</param>
        public static void DownloadFileAsync(string fileUrl, string saveFile
            , Action<int> progress, Action<bool> completed)
        {
            // Returns as soon as the download starts. completed gets true only when there was
            // neither an error nor a cancellation. If the URL is empty, or starting fails (for
            // example on a malformed URI), neither callback is ever called.
            bool isCompleted = false;
            if (!string.IsNullOrEmpty(fileUrl))
            {
                try
                {
                    using (WebClient webClient = new WebClient())
                    {
                        Uri uri = new Uri(fileUrl);
                        webClient.DownloadProgressChanged += (s, e) =>
                        {
                            // ProgressPercentage is forwarded as is, from 0 to 100.
                            progress.Invoke(e.ProgressPercentage);
                        };
                        // false is passed when the download failed or was cancelled; e.Error is not
                        // forwarded.
                        webClient.DownloadFileCompleted += (s, e) =>
                        {
                            isCompleted = e.Error == null && !e.Cancelled;
                            completed.Invoke(isCompleted);
                            webClient.Dispose();
                        };
                        webClient.DownloadFileAsync(uri, saveFile);
                    }
                }
                catch
                {

                }
            }
        }

        public static void DownloadFileAsync(string fileUrl, string saveFileName
            , Action<bool, string> completed)
        {
            // Works like the overload above but without progress reporting. completed also
            // receives saveFileName, so one handler can serve several downloads. The WebClient is
            // disposed inside the completion handler.
            bool isCompleted = false;

            if (!string.IsNullOrEmpty(fileUrl))
            {
                try
                {
                    WebClient webClient = new WebClient();
                    Uri uri = new Uri(fileUrl);

                    webClient.DownloadFileCompleted += (s, e) =>
                    {
                        isCompleted = e.Error == null && !e.Cancelled;
                        completed.Invoke(isCompleted, saveFileName);
                        webClient.Dispose();
                    };
                    webClient.DownloadFileAsync(uri, saveFileName);
                }
                catch
                {

                }
            }
        }
        #endregion
    }
}
