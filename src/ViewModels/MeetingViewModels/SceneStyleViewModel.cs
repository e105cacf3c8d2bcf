using MeetingBar.Models.MeetingSceneModels;
using MeetingBar.Universals;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// 会议室场景风格列表
    /// </summary>
    public class SceneStyleViewModel
    {
        public ObservableCollection<SceneStyle> SceneStyles { get; } = new ObservableCollection<SceneStyle>();

        /// <summary>
        /// 获取场景风格列表；失败时列表保持不变
        /// </summary>
        public async void GetSceneStylesAsync()
        {
            string stylesUrl = GlobalData.Host + "/api/sceneStyle/list";
            Dictionary<string, string> dicHeaders = new Dictionary<string, string>();
            dicHeaders["token"] = GlobalData.Account.token;
            List<SceneStyle> styles = await DataRequestAdapter.HttpGetDataAsync<List<SceneStyle>>(stylesUrl, dicHeaders);
            if (styles != null)
            {
                SceneStyles.Clear();
                foreach (SceneStyle style in styles)
                {
                    SceneStyles.Add(style);
                }
            }
        }
    }
}
