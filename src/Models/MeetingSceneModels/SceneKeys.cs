namespace MeetingBar.Models.MeetingSceneModels
{
    /// <summary>
    /// 3D场景的会议key与成员key
    /// </summary>
    public class SceneKeys
    {
        public string meetingKey { get; set; }

        public string memberKey { get; set; }
    }
}
