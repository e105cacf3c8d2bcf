/*
 * Hosts the native 3D engine's render surface in a WPF window and coordinates its life with the
 * MeetingSceneManager singleton's worker thread through shared state and an AutoResetEvent. The
 * constructor resets manager flags and registers for the close event. Window_Loaded publishes the
 * render surface handle and size and then wakes the worker, while size, mouse-move and wheel input
 * are forwarded to the engine. Closing is a two-step handshake: the first close request is
 * cancelled and handed to the worker, which shuts the view down and raises the close event, and
 * that event's handler closes the window again once the state is terminal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MeetingBar.Universals;
using MeetingBar.Utilitys;

namespace MeetingBar.MeetingScenes
{
	/// <summary>
	/// 会议界面，3D形象展示界面。
	/// </summary>
	public partial class MeetingScene : Window
	{
		private delegate void CloseDelegate();

		public TdWindowType WindowType { get; set; } = TdWindowType.MeetingRoom;

		private string m_MeetingRoomKey = null;

		private bool m_IsChanging3dWindow = false;

		#region "构造和析构"

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="type">会议室类型</param>
		/// <param name="meetingKey">会议室标识</param>
		public MeetingScene(TdWindowType type, string meetingKey, bool isChanging3dWindow)
		{
			InitializeComponent();

			WindowType = type;

			if (meetingKey != null)
				m_MeetingRoomKey = meetingKey;

			m_IsChanging3dWindow = isChanging3dWindow;
			// A fresh window clears the photo flags, the scene id and State and subscribes to the
			// close event; a window opened during a window change only registers itself as
			// current, focuses the surface and shows a placeholder image.
			if (!isChanging3dWindow)
			{
				MeetingSceneManager.Instance.m_IsChooseLocalPicOk = false;
				MeetingSceneManager.Instance.m_IsTakePhotoOk = false;

				MeetingSceneManager.Instance.RoomSceneID = 0;
				MeetingSceneManager.Instance.State = TdState.None;
				MeetingSceneManager.Instance.CloseTdWindowEvent += Close3dWindow;

				// Wakes the worker blocked in WaitOne so it can begin a new pass of its loop.
				MeetingSceneManager.Instance.TdThreadResetEvent.Set();
				MeetingSceneManager.Instance.Current3dWindow = this;
			}
			else
			{
				MeetingSceneManager.Instance.Current3dWindow = this;
				TdWindow.Focus();
				rectangle1.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/Image/MeetingRoomStandard.jpg")));

				MeetingSceneManager.Instance.TdThreadResetEvent.Set();
			}

			// Lets the engine's image dialogs open again for this window.
			MeetingSceneManager.Instance.EditImage = false;
		}

		~MeetingScene()
		{
		}

		#endregion

		#region "窗口事件"

		/// <summary>
		/// Called from the worker through the dispatcher; states other than the four listed leave
		/// the window open. Close is queued with BeginInvoke so the worker's Invoke returns before
		/// Window_Closing runs.
		/// </summary>
		private void Close3dWindow()
		{
			if (MeetingSceneManager.Instance.State == TdState.Stop || MeetingSceneManager.Instance.State == TdState.Close3dOk
				|| MeetingSceneManager.Instance.State == TdState.CreateFail || MeetingSceneManager.Instance.State == TdState.OpenGLVersionError)
			{
				Dispatcher.BeginInvoke(new CloseDelegate(Close));
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// 监听窗口消息
			IntPtr hwnd = new WindowInteropHelper(this).Handle;
			HwndSource source = HwndSource.FromHwnd(hwnd);
			// The hook feeds WM_SIZE and WM_EXITSIZEMOVE to WndProc so the engine viewport follows
			// the window size.
			source.AddHook(new HwndSourceHook(WndProc));

			//发送进入会议室消息
			if (WindowType == TdWindowType.MeetingRoom || WindowType == TdWindowType.SetTdImage
				|| WindowType == TdWindowType.ReceptionRoom || WindowType == TdWindowType.OtherReceptionRoom)
			{
				// LSRoom is the only window type used by the manager that sends no enter notice
				// here.
				Base64OberverManager.SendEnterRoomInfo(GlobalData.LoginMeetingCode, GlobalData.UserDetailInfo.id.ToString(), "");
			}

			MeetingSceneManager.Instance.State = TdState.Init;
			// The worker reads this handle and the truncated sizes (800.6 becomes 800) when it
			// calls InitView, so they are set before the event is signalled.
			MeetingSceneManager.Instance.TdWindowPtr = ((HwndSource)HwndSource.FromVisual(TdWindow)).Handle;
			MeetingSceneManager.Instance.TdWindowWidth = (uint)TdWindow.ActualWidth;
			MeetingSceneManager.Instance.TdWindowHeight = (uint)TdWindow.ActualHeight;
			MeetingSceneManager.Instance.TdThreadResetEvent.Set();

			TdWindow.Focus();
		}

		private void Window_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			MeetingSceneManager.Instance.m_3dInterface.MouseWheel((ulong)(long)MarshalManagedToNative(hostTd), e.Delta);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Trace: closing while Running takes the else branch, which cancels and sets
			// StartCloseWindow; the worker closes the view, sets Close3dOk and raises the close
			// event, whose handler calls Close again, and this branch then lets it through.
			if (MeetingSceneManager.Instance.State == TdState.Stop || MeetingSceneManager.Instance.State == TdState.Close3dOk || MeetingSceneManager.Instance.State == TdState.OpenGLVersionError)
			{
				// Unsubscribed only on the final pass, so the close handshake can still reach this
				// window.
				MeetingSceneManager.Instance.CloseTdWindowEvent -= Close3dWindow;

				//会议结束发送3d数据以便服务端转发
				if (WindowType == TdWindowType.MeetingRoom || WindowType == TdWindowType.ReceptionRoom || WindowType == TdWindowType.OtherReceptionRoom)
				{
					// Left set during a window change; otherwise cleared so Open3dWindow sees no
					// open window and creates a new one.
					if (!m_IsChanging3dWindow)
						MeetingSceneManager.Instance.Current3dWindow = null;

					Base64OberverManager.SendRoom3DDataChange(Newtonsoft.Json.JsonConvert.SerializeObject(this.Get3DPeopleInfo()));
					Base64OberverManager.SendLeaveRoomInfo(GlobalData.LoginMeetingCode, GlobalData.UserDetailInfo.id.ToString(), "");
				}
			}
			else
			{
				MeetingSceneManager.Instance.State = TdState.StartCloseWindow;
				MeetingSceneManager.Instance.TdThreadResetEvent.Set();
				e.Cancel = true;
			}
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			//监听窗口大小改变消息。以便做出相应调整
			const int WM_SIZE = 0x0005;
			const int WM_EXITSIZEMOVE = 0x0232;

			if (msg == WM_SIZE || msg == WM_EXITSIZEMOVE)
			{
				IntPtr td = MarshalManagedToNative(TdWindow);
				MeetingSceneManager.Instance.m_3dInterface.SetSize((ulong)(long)td, (uint)TdWindow.ActualWidth, (uint)TdWindow.ActualHeight);
			}

			// Returning zero without setting handled lets these messages continue through WPF's
			// normal processing.
			return IntPtr.Zero;
		}

		private void TdWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Coordinates are relative to TdWindow and truncated to whole pixels.
			var position = e.GetPosition(TdWindow);
			MeetingSceneManager.Instance.m_3dInterface.MouseMove((ulong)(long)MarshalManagedToNative(hostTd), (int)position.X, (int)position.Y);
		}

		#endregion

		private TD_Update_PeopleInfo Get3DPeopleInfo()
		{
			return new TD_Update_PeopleInfo();
		}
	}
}
