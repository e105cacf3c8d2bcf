using System;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Relays app-wide events through one lazily created instance, with the same double-checked
    /// locking as ChromiumBrowser.
    /// </summary>
    public class EventExpress
    {
        // 静态变量，用于保存唯一的实例
        private static EventExpress instance;

        // 静态变量，用于实现线程安全
        private static object _lock = new object();

        // 属性，用于获取唯一的实例
        internal static EventExpress Instance
        {
            get
            {
                // 在多线程环境下，保证只有一个线程能够创建实例
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new EventExpress();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 切换会议场景状态
        /// </summary>
        public event EventHandler ChangeSceneHintStateEvent;
        /// <summary>
        /// 切换会议场景状态
        /// </summary>
        /// <param name="state"></param>
        public void ChangeSceneHintState(string state)
        {
            // The state string travels as the sender argument and EventArgs is null. The event is
            // raised without a null check, so with no subscriber this throws
            // NullReferenceException.
            ChangeSceneHintStateEvent(state,null);
        }
        /// <summary>
        /// 切换头像
        /// </summary>
        public event EventHandler AvatarUpdated;
        /// <summary>
        /// 切换头像
        /// </summary>
        public void UpdateAvatar()
        {
            // Both arguments are null, so handlers receive no data with this event.
            AvatarUpdated(null,null);
        }

        /// <summary>
        /// 切换到添加会场成员界面
        /// </summary>
        public event EventHandler ViewAddCompanyMember;
        /// <summary>
        /// 切换到添加会场成员界面
        /// </summary>
        public void GotoAddCompanyMember()
        {
            ViewAddCompanyMember(null, null);
        }
        /// <summary>
        /// 职位名称更新
        /// </summary>
        public event EventHandler PositionUpdated;
        /// <summary>
        /// 职位名称更新
        /// </summary>
        public void UpdatePosition()
        {
            PositionUpdated(null,null);
        }
    }
}
