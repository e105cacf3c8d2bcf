/*
 * Lets the current company-room administrator choose one member and hand administrator rights to
 * them. On load it binds the shared CompanyInfoViewModel instance as DataContext and asks it to
 * gather the transferable members. Typing in the search box swaps the list's items for the view
 * model's search result. Clicking a member row toggles the single selection held in selectMember.
 * The transfer button opens a TransferInfo confirmation, and only after its confirm event does it
 * call AdministratorTransferAsync; on success it clears the user's group id, marks the user as not
 * super, raises Transferred and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// 转让管理权限
    /// </summary>
    public partial class TransferAuthorization : Window
    {
        /// <summary>
        /// 转让管理权限通知
        /// </summary>
        public event EventHandler Transferred;

        /// <summary>
        /// 公司室VM
        /// </summary>
        private CompanyInfoViewModel civm;

        /// <summary>
        /// 选中的成员
        /// </summary>
        private MemberItem selectMember;

        /// <summary>
        /// 初始化
        /// </summary>
        public TransferAuthorization()
        {
            this.InitializeComponent();
            // The custom window-state control and the member loading are deferred to Loaded, so
            // they run after the XAML tree exists.
            this.Loaded += TransferAuthorization_Loaded;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransferAuthorization_Loaded(object sender, RoutedEventArgs e)
        {
            //添加自定义窗口状态
            WinState state = new WinState();
            state.Window = this;
            state.IsExit = false;
            state.CanResize = false;
            gridState.Children.Add(state);

            //加载所有成员
            civm = CompanyInfoViewModel.Instance;
            // DataContext is set before GetCustomTransferMembers, so bindings already point at the
            // shared view model when it fills its member data.
            DataContext = civm;
            civm.GetCustomTransferMembers();
        }

        /// <summary>
        /// 搜索框输入变化
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            // civm is assigned only in the Loaded handler, so text changes that arrive before
            // loading are ignored.
            if (civm != null)
            {
                // Assigns ItemsSource directly with the search result for the typed text,
                // replacing whatever the list showed before.
                lvContacts.ItemsSource = civm.SearchContacts(e.SearchText);
            }
        }

        /// <summary>
        /// 成员变化事件
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void MemberItem_SelectChanged(object sender, EventArgs e)
        {
            MemberItem mi = sender as MemberItem;
            // Single-selection toggle: clicking the selected row (CanUnselect) clears it, and
            // clicking a selectable row first resets the previous selection, so at most one row is
            // ever CanUnselect; rows in any other state are left unchanged.
            if (mi.State == SelectState.CanUnselect)
            {
                mi.SetState(SelectState.CanSelect);
                selectMember = null;
            }
            else if (mi.State == SelectState.CanSelect)
            {
                if (selectMember != null) selectMember.SetState(SelectState.CanSelect);
                mi.SetState(SelectState.CanUnselect);
                selectMember = mi;
            }
        }

        /// <summary>
        /// 列表滚动预览鼠标控轮追加到父容器
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListView lv = sender as ListView;
            // Re-raises the wheel input from the list as a MouseWheelEvent with the same device,
            // time and delta, so enclosing containers also receive the scroll.
            lv.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            });
        }

        private void BtnTransfer_Click(object sender, RoutedEventArgs e)
        {
            // Both a selected member and a non-empty companyGroupId are required; otherwise a
            // prompt from the ResSelectTransfer resource is shown instead.
            if (selectMember != null && !string.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
            {
                TransferInfo ti = new TransferInfo(InfoType.ConfirmTransfer, selectMember.ContactName);
                ti.ConfirmTransfer += (n1, n2) =>
                {
                    // The callback's ok flag decides everything; when it is false, this window
                    // stays open and nothing is changed.
                    civm.AdministratorTransferAsync(GlobalData.UserDetailInfo.companyGroupId, selectMember.Uid, (ok) =>
                    {
                        if (ok)
                        {
                            GlobalData.UserDetailInfo.companyGroupId = string.Empty;
                            try
                            {
                                // Finds the current user's entry by memberId and sets isSuper to
                                // "0"; if no entry matches, the resulting exception is swallowed
                                // so the success path still reaches Transferred and Close.
                                civm.CompanyGroupInfos.FirstOrDefault(c => c.memberId.Equals(GlobalData.UserDetailInfo.id)).isSuper="0";
                            }
                            catch
                            { }
                            // Raised with null sender and arguments; subscribers get no data from
                            // the event itself.
                            if (Transferred != null) Transferred(null, null);
                            this.Close();
                        }
                    });

                    // Runs as soon as the transfer call has been issued, independent of the ok
                    // result, so the confirmation closes either way.
                    ti.Close();
                };
                // The owner is the window hosting this one, and ShowDialog blocks until the
                // confirmation closes.
                ti.Owner = Window.GetWindow(this);
                ti.ShowDialog();
            }
            else
            {
                InfoBox.Show(this.TryFindResource("ResSelectTransfer").ToString(), "", MessageBoxButton.OK);
            }
        }
    }
}
