/*
 * Sends company-detail, room-add, room-activate and room-renewal requests to the server configured
 * in GlobalData.Host and reports the outcome. Each method reads the host and
 * GlobalData.Account.token at call time, puts the token in a "token" header and awaits
 * DataRequestAdapter. The three POST methods parse the reply as JSON and treat head.code equal to
 * "200" as success. On success they call the optional callback with true and show a message;
 * otherwise they show head.msg. Every method is async void, so callers cannot await it, and
 * GlobalData.Account must be set before any call.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace MeetingBar.ViewModels.MeetingViewModels
{

    /// <summary>
    /// Holds no fields, so one instance can serve any number of calls; a new login or host takes
    /// effect on the next request.
    /// </summary>
    public class ActivateViewModel
    {
        #region 公司企业信息。
        /*
         * 获取本机激活的会议盒子的公司信息
         * 参数：回调函数,外部调用这个方法需要传入其他界面的方法对象
         * 例如：GetCompanyInfoAsync(WriteCompanyInformation);
         * 在外部需要写一个对公司实体信息进行处理的过程
         */
        public async void GetCompanyInfoAsync(Action<CompanyInfo> act = null)
        {
            
            string companyUrl = GlobalData.Host + "/api/companyGroup/detail";
            Dictionary<string, string> dicheader = new Dictionary<string, string>();
            dicheader["token"] = GlobalData.Account.token;
            Dictionary<string, string> dicparam = new Dictionary<string, string>();
            dicparam["companyId"] = "";
            CompanyInfo companyInfo =  await DataRequestAdapter.HttpGetDataAsync<CompanyInfo>(companyUrl, dicheader, dicparam);
            // A null result skips the callback entirely, so the caller gets no signal that the
            // lookup failed.
            if (companyInfo != null)
            {
                act?.Invoke(companyInfo);
            }
          
        }
        #endregion

        #region 添加会议室。
        /*
         * 通过公司ID、会议室名称和激活码添加会议室
         * 参数：回调函数,外部调用这个方法需要传入其他界面的方法对象
         * 例如：AddMeetingRoomAsync(companyID,room,code,null);
         */
        public async void AddMeetingRoomAsync(string companyID, string room, string code, Action<bool> act = null)
        {
            string addUrl = GlobalData.Host + "/api/v2/meetingRoom/add";
            object requestData = new { companyId = companyID, roomName = room, code = code };
            Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
            dicHeaders["token"] = GlobalData.Account.token;
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(addUrl, dicHeaders, requestData);
            // A null or empty reply ends the method silently: no message box and no callback.
            if (!string.IsNullOrEmpty(response))
            {
                JToken tokenData = JToken.Parse(response);
                // The callback runs before the message box, so the caller's own reaction happens
                // first.
                if (tokenData["head"]["code"].ToObject<string>().ToLower() == "200")
                {
                    act?.Invoke(true);

                    InfoBox.Show("操作成功", "提示", MessageBoxButton.OK);

                }
                else
                {
                    // Failure shows the server's head.msg text and does not call the callback, so
                    // act never receives false.
                    InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(), "提示", MessageBoxButton.OK);

                }
            }

        }
        #endregion

        #region 通过激活码激活并绑定会议室。
        /*
         * 通过名称和激活码激活和绑定会议室
         * 参数：回调函数,外部调用这个方法需要传入其他界面的方法对象
         * 例如：ActivateMeetingAsync(companyName,room,code,null);
         */
        public async void ActivateMeetingAsync(string companyName, string room, string code, Action<bool> act = null)
        {
            string activateUrl = GlobalData.Host + "/api/v2/meetingRoom/activate";
            // Unlike the add request, this identifies the company by name and sends the room as
            // bindingRoomName.
            object requestData = new { companyName = companyName, bindingRoomName = room, code = code };
            Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
            dicHeaders["token"] = GlobalData.Account.token;
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(activateUrl, dicHeaders, requestData);
            if (!string.IsNullOrEmpty(response))
            {
                JToken tokenData = JToken.Parse(response);
                // Uses the same success test as AddMeetingRoomAsync: only a head.code of "200"
                // counts.
                if (tokenData["head"]["code"].ToObject<string>().ToLower() == "200")
                {
                    act?.Invoke(true);
                   
                    InfoBox.Show("激活成功", "提示", MessageBoxButton.OK);
                
                }
                else
                {
                    InfoBox.Show( tokenData["head"]["msg"].ToObject<string>(),"提示", MessageBoxButton.OK);
                 
                }
            }
               
        }
        #endregion

        #region 会议室续费
        /*
         * 通过激活码为会议室续费
         * 参数：回调函数,外部调用这个方法需要传入其他界面的方法对象
         * 例如：RechargeMeetingRoomAsync(roomID,code,null);
         */
        public async void RechargeMeetingRoomAsync(string roomID, string code, Action<bool> act = null)
        {
            // This path has no v2 segment, and the room is identified by its id rather than by a
            // name.
            string activateUrl =  GlobalData.Host + "/api/meetingRoom/renew";
            object requestData = new { roomId = roomID, code = code };
            Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
            dicHeaders["token"] = GlobalData.Account.token;
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(activateUrl, dicHeaders, requestData);
            if (!string.IsNullOrEmpty(response))
            {
                JToken tokenData = JToken.Parse(response);
                if (tokenData["head"]["code"].ToObject<string>().ToLower() == "200")
                {
                    act?.Invoke(true);

                    // The success text is the same one ActivateMeetingAsync shows, so the user
                    // sees the same message after a renewal.
                    InfoBox.Show("激活成功", "提示", MessageBoxButton.OK);

                }
                else
                {
                    InfoBox.Show(tokenData["head"]["msg"].ToObject<string>(), "提示", MessageBoxButton.OK);

                }
            }

        }
        #endregion
    }
}
