/*
 * Static display strings for view titles and meeting states, plus a lookup from phone area code to
 * region name.
 */
using System.Collections.Generic;

namespace MeetingBar.Universals
{
    public class ViewText
    {
        public ViewText() { }
        public static readonly string Scene3d = "3D体验";
        public static readonly string ContactTitle = "通讯录";
        public static readonly string ContactInfoTitle = "联系人信息";
        public static readonly string MeetingTitle = "会议";
        public static readonly string MeetingDetailTitle = "会议";
        public static readonly string FileTitle = "文件";
        public static readonly string FileListTitle = "文件列表";
        public static readonly string SettingTitle = "设置";
        public static readonly string ActivateTitle = "激活";

        /// <summary>
        /// Meeting status labels, kept apart from the view titles above.
        /// </summary>
        public static readonly string MeetingCacel = "已取消";
        public static readonly string MeetingEnd = "已结束";

    }

    public static class BasisData
    {
        /// <summary>
        /// Keys are calling codes as bare digit strings with no plus sign. The dictionary is public
        /// and mutable and shared process-wide. Indexing a missing code throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> AreaCodeData = new Dictionary<string, string>
        {
            {"86", "中国" },
            {"852", "中国香港特别行政区" },
            {"853", "中国澳门特别行政区" },
            {"886", "中国台湾地区" }
        };
    }
}
