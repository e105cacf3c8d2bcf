using MeetingBar.Models.MeetingSceneModels;
using MeetingBar.Universals;
using System;
using System.Collections.Generic;

namespace MeetingBar.ViewModels.MeetingSceneViewModels
{
    /// <summary>
    /// 获取进入3D场景所需的key
    /// </summary>
    public class SceneKeysViewModel
    {
        /// <summary>
        /// user: 当前用户自己的场景（3D形象）；meeting: 某个会议的场景
        /// </summary>
        public enum KeyType
        {
            user,
            meeting
        }

        /// <summary>
        /// 获取场景key，成功后回调；失败时不回调
        /// </summary>
        /// <param name="id">会议ID，user类型时为空</param>
        public async void GetMeetingKeys(string id, Action<SceneKeys> act, KeyType keyType)
        {
            string keysUrl = GlobalData.Host + "/api/sceneKey/detail";
            Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
            dicHeaders["token"] = GlobalData.Account.token;
            Dictionary<string, string> dicParams = new Dictionary<string, string>();
            dicParams["id"] = id;
            dicParams["type"] = keyType.ToString();
            SceneKeys keys = await DataRequestAdapter.HttpGetDataAsync<SceneKeys>(keysUrl, dicHeaders, dicParams);
            if (keys != null)
            {
                act?.Invoke(keys);
            }
        }
    }
}
