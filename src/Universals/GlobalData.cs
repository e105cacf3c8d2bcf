/*
 * Holds process-wide state as static members. This includes the signed-in account and user
 * details, cached meeting, contact and group dictionaries, login flags, and the language code that
 * DataRequestAdapter uses to pick localized error text. Persistent settings are read through
 * ConfigData on every access, and a missing value is written back with a default before it is
 * returned. InitializeData must run once the page has loaded to fill DeviceID and MeetingFilesDir
 * and write the version file. A lazily created Instance exists too, although the class has no
 * instance members beyond its private constructor.
 */
using MeetingBar;
using MeetingBar.Models.LoginModels;
using MeetingBar.Models.MeetingModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Windows;
namespace MeetingBar.Universals
{
    class GlobalData
    {
        static GlobalData instance;
        public static UserAccount Account;
        private static ContentVersion contentVersionInfo;
        private static object _lock = new object();
        internal enum ComplaintType
        {
            meeting = 0,
            user = 1,
        }
        private GlobalData()
        {
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        internal static GlobalData Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new GlobalData();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 页面加载完成后，初始化数据
        /// </summary>
        internal static void InitializeData()
        {
            //获取设备编码
            DeviceID = GetSysDiskSN();
            // GetSysDiskSN doesn't catch WMI errors, so a failing query throws out of here before
            // the files folder and version file are set.
            MeetingFilesDir = GetLocalFileDir();
            SetAppVersion();

        }

        public static UserDetail UserDetailInfo { get; set; }
        /// <summary>
        /// When nothing is stored, the getter hands out a new empty ContentVersion without saving
        /// it, so changes to that object are lost. The setter turns null into a stored empty
        /// instance. Either way, callers never see null.
        /// </summary>
        public static ContentVersion ContentVersionInfo
        {
            get
            {
                if (contentVersionInfo == null)
                {
                    return new ContentVersion();
                }
                return contentVersionInfo;
            }
            set
            {
                contentVersionInfo = value;
                if (contentVersionInfo == null)
                {
                    contentVersionInfo = new ContentVersion();
                }
            }
        }
        private static void SetAppVersion()
        {
            // Writes the running assembly's version through Utility.CreateFile each time
            // initialization runs.
            var app_version_path = Utility.LocalDataDir + @"\version.dat";
            Utility.CreateFile(app_version_path, Application.ResourceAssembly.GetName().Version.ToString());

        }
        /// <summary>
        /// 将客户端全路径存储在本地文件中
        /// </summary>
        private static void SetAppPath()
        {
            var app_path_path = Utility.LocalDataDir + @"\AppPath.dat";
            // Written only when the file is missing, so a path saved earlier is kept.
            if (!File.Exists(app_path_path))
            {
                Utility.CreateFile(app_path_path, Utility.BaseDir + "MeetingBar.exe");
            }
        }


        /// <summary>
        /// 本地会议资料文件夹路径 
        /// </summary>
        public static string MeetingFilesDir { get; set; }

        #region  文件路径

        private static string GetLocalFileDir()
        {
            // A configured folder is returned as is, without checking that it exists. Only the
            // default folder under the user's Documents is created, and if creating it fails, the
            // path is still returned.
            string filepath = ConfigData.GetValue("SETTINGS", "MeetingFilesDir");

            //  如果路径还是空，就用用户路径默认我的文件的Meeting Files下
            if (string.IsNullOrEmpty(filepath))
            {
                filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Meeting Files");
                // 如果不存在，则使用用户路径，并立即重新创建
                if (!Directory.Exists(filepath))
                {
                    try
                    {
                        Directory.CreateDirectory(filepath);
                    }
                    catch
                    {

                    }
                }
            }

            return filepath;
        }

        // 将会议资料存储的文件夹路径重置
        public static void SetLocalFileDir(string dir)
        {
            // A null or empty dir leaves both the in-memory value and the config unchanged.
            if (!string.IsNullOrEmpty(dir))
            {
                MeetingFilesDir = dir;
                ConfigData.SetValue("SETTINGS", "MeetingFilesDir", dir);
            }
        }
        #endregion

        #region 自动登录

        // 是否自动登录
        static string autoLogin;
        internal static string AutoLogin
        {
            get
            {
                // Re-read from config on every get; the static field only holds the last value
                // read. A missing setting is saved as "0".
                autoLogin = ConfigData.GetValue("SETTINGS", "AutoLogin");
                if (string.IsNullOrEmpty(autoLogin))
                {
                    ConfigData.SetValue("SETTINGS", "AutoLogin", "0");
                    autoLogin = "0";
                }
                return autoLogin;
            }
            set
            {
                ConfigData.SetValue("SETTINGS", "AutoLogin", value);
            }
        }
        #endregion

        #region 记住密码

        static string rememberPwd;
        internal static string RememberPwd
        {
            get
            {
                // Same pattern as AutoLogin: re-read on each get, and "0" is saved when the
                // setting is missing.
                rememberPwd = ConfigData.GetValue("SETTINGS", "RememberPwd");

                if (string.IsNullOrEmpty(rememberPwd))
                {
                    ConfigData.SetValue("SETTINGS", "RememberPwd", "0");
                    rememberPwd = "0";
                }
                return rememberPwd;
            }
            set
            {
                ConfigData.SetValue("SETTINGS", "RememberPwd", value);
            }
        }
        #endregion


        #region 设置客户端语言
        static string lang;
        internal static string Lang
        {

            get
            {
                // An empty language is written back as "" on every read, so the config entry
                // always exists.
                lang = ConfigData.GetValue("SETTINGS", "Lang");
                if (string.IsNullOrEmpty(lang))
                {
                    ConfigData.SetValue("SETTINGS", "Lang", "");
                    lang = "";
                }

                return lang;
            }

            set
            {
                ConfigData.SetValue("SETTINGS", "Lang", value);
            }
        }
        #endregion

        #region 客户端是否随开机启动
        static string autoStart;
        internal static string AutoStart
        {
            get
            {
                // Same as Lang: a missing value is saved and returned as "".
                autoStart = ConfigData.GetValue("SETTINGS", "AutoStart");
                if (string.IsNullOrEmpty(autoStart))
                {
                    
                    ConfigData.SetValue("SETTINGS", "AutoStart", "");
                    autoStart = "";
                }
                return autoStart;
            }

            set
            {
                ConfigData.SetValue("SETTINGS", "AutoStart", value);
            }
        }
        #endregion

        /// <summary>
        /// 二维码登录会话ID
        /// </summary>
        public static string QrSessionID { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 记住用户登录否：true为密码登录，false为二维码登录
        /// </summary>
        public static bool IsPwdLogin { get; set; } = true;


        /// <summary>
        /// 是否正在退出登录中
        /// </summary>
        public static bool IsLoginOut { get; set; } = false;

        /// <summary>
        /// 服务器地址 
        /// </summary>
        internal static string Host
        {
            get
            {
                // An empty setting is replaced by the built-in default server URL, which is also
                // saved so later reads find it in config.
                host = ConfigData.GetValue("HOST", "ServerUrl");
                if (string.IsNullOrEmpty(host))
                {
                    ConfigData.SetValue("HOST", "ServerUrl", "https://api.meeting.example");
                    host = "https://api.meeting.example";
                }
                return host;
            }

        }
        // 是否接受会议邀请
        public static bool IsAcceptingInvitation { get; set; } = true;
        // 多语言标志，默认简体中文
        public static string LanguageCode { get; set; } = "1";

        // 显示是否会议提示通知：1 提示，0 不提示
        public static string SceneHint { get; set; } = "1";

        // 会议提示保存的码值，SceneHint = 1 时有效,1 提示，0 不提示
        public static string SceneHintState { get; set; } = "0";
        /// <summary>
        /// 当前用户设备ID
        /// </summary>
        internal static string DeviceID = string.Empty;

        // 用户是否管理员 true admin false user
        public static bool IsAdmin { get; set; } = false;

        public static Dictionary<string, MeetingDetailInfo> AllMeetingInfo = new Dictionary<string, MeetingDetailInfo>();

        public static Dictionary<string, ContactDetail> AllContactDetail = new Dictionary<string, ContactDetail>();

        public static Dictionary<string, GroupInfo> AllGroupInfo = new Dictionary<string, GroupInfo>();

        private static string host;

        /// <summary>
        /// 得到当前系统盘的磁盘编号
        /// </summary>
        /// <returns></returns>
        public static string GetSysDiskSN()
        {
            string drive = string.Empty;
            string sn = string.Empty;
            try
            {
                // If SystemDirectory is C:\Windows\system32, the root C:\ is cut to "C:" to serve
                // as the WMI key.
                drive = Path.GetPathRoot(Environment.SystemDirectory).Substring(0, 2);
            }
            catch
            {

            }

            if (!string.IsNullOrEmpty(drive))
            {
                // Builds a WMI object path for that drive's Win32_LogicalDisk. Get loads its
                // properties, and the volume serial number becomes the device id.
                string p = "win32_logicaldisk.deviceid=\"" + drive + "\"";

                var disk = new ManagementObject(p);
                disk.Get();
                sn = disk.GetPropertyValue("VolumeSerialNumber").ToString();
            }
            return sn;
        }


        /// <summary>
        /// 投诉
        /// </summary>
        internal static void Complaint(string id, string type, string tipster)
        {
            // All three values must be non-empty. Each is escaped with Uri.EscapeDataString, the
            // page is opened in the default handler through Process.Start, and any launch error is
            // swallowed.
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(tipster))
            {
                try
                {
                    string reportPage = "http://h5.meeting.example/complaint.html?complaintId=" + Uri.EscapeDataString(id) + "&complaintType=" + Uri.EscapeDataString(type) + "&tipsterId=" + Uri.EscapeDataString(tipster);

                    System.Diagnostics.Process.Start(reportPage);
                }
                catch
                {

                }
            }
        }
    }
}
