namespace MeetingBar.Models.MeetingSceneModels
{
    /// <summary>
    /// 会议室场景风格
    /// </summary>
    public class SceneStyle
    {
        public string ID { get; set; }

        public string StyleName { get; set; }
    }
}
