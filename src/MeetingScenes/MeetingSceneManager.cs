/*
 * Drives the native 3D engine from one long-lived worker thread and turns the engine's callbacks
 * into WPF dialogs and state changes. Open3dWindow stores the room type and keys in fields and
 * shows a MeetingScene window, and from then on the window and the worker coordinate through the
 * shared State value and TdThreadResetEvent. Each outer loop pass sets State to Stop and then
 * either waits for the event or reopens a window during a change. It then runs an inner state
 * machine: Stop creates the view and sends the room data, Running runs engine frames on the
 * window's UI thread, and StartCloseWindow tears the view down and raises CloseTdWindowEvent. The
 * nested listener handles engine events and reports finished photos back through flags that the
 * Running state consumes.
 */
using Meeting3D;
using MeetingBar.Universals;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace MeetingBar.MeetingScenes
{
	/// <summary>
	/// 会议场景管理器
	/// </summary>
	internal class MeetingSceneManager
	{
		private static MeetingSceneManager instance;

		private static object _lock = new object();

		private static ContentBorder cb = null;

		/// <summary>
		/// 第三方3D形象引擎
		/// </summary>
		internal twMeeting3DInterface m_3dInterface { get; set; }

		private TdWindowType m_3dType = TdWindowType.MeetingRoom;

		private string m_MeetingKey = null;

		private string m_MemberKey = null;

		private string m_MsgId = null;

		/// <summary>
		/// Auto-reset, so each Set releases a single WaitOne; the window and Stop3dThread signal it
		/// to start or end a worker pass.
		/// </summary>
		internal AutoResetEvent TdThreadResetEvent;

		private bool m_IsStop3dThread = false;

		enAppCameraFormat CameraFormat { get; set; }

		private bool m_IsChanging3dWindow = false;

		private DateTime m_FrameTime;

		/// <summary>
		/// Set by the image and camera dialogs and cleared by the worker after it tells the engine
		/// the crop is finished.
		/// </summary>
		internal bool m_IsChooseLocalPicOk;

		internal bool m_IsTakePhotoOk;

		internal Window m_3dOwner = null;

		private bool m_IsRunning = false;

		internal CloseTdWindowEventHandler CloseTdWindowEvent;

		internal MeetingScene Current3dWindow { get; set; }

		internal Thread TdThread { get; set; }

		internal int RoomSceneID { get; set; }

		internal nint TdWindowPtr { get; set; }

		internal uint TdWindowWidth { get; set; }

		internal uint TdWindowHeight { get; set; }

		internal bool EditImage { get; set; }

		/// <summary>
		/// Written by both the UI thread and the worker; the worker's inner switch acts only on
		/// Stop, Running and StartCloseWindow.
		/// </summary>
		internal TdState State { get; set; } = TdState.None;

		internal static MeetingSceneManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Double-checked lock: the outer null test skips locking once the instance
					// exists, and the inner test keeps two racing first callers from creating two
					// instances.
					lock (_lock)
					{
						if (instance == null)
						{
							instance = new MeetingSceneManager();
						}
					}
				}
				return instance;
			}
		}

		private MeetingSceneManager()
		{
			m_3dInterface = new twMeeting3DInterface();
			TdThreadResetEvent = new AutoResetEvent(false);
		}

		/// <summary>
		/// 会议场景线程开始
		/// </summary>
		public void StartMeetingSceneThread()
		{
			// One thread serves every window in turn and leaves its loop only through the stop
			// flag set by Stop3dThread.
			TdThread = new Thread(SceneThreadLoop);
			TdThread.Start();
		}

		[DllImport("winmm.dll")]
		public static extern int waveOutGetNumDevs(); // retrieves the number of sound devices present       

		/// <summary>
		/// 会议场景线程函数
		/// </summary>
		public unsafe void SceneThreadLoop()
		{
			//初始化
			IntPtr pConfig = Marshal.StringToHGlobalAnsi(MeetingBar.Universals.Utility.RoamingDataDir);
			// The engine is created once per thread, given the roaming data directory as an ANSI
			// string that is freed right after the call.
			bool bCreateOK = m_3dInterface.Create((sbyte*)pConfig);
			Marshal.FreeHGlobal(pConfig);

			m_3dInterface.SetMeeting3DEventListener(new MeetingSceneEventListener());

			//循环
			while (true)
			{
				// Each pass starts from Stop with rendering off, so a window left over from the
				// previous pass sees a terminal state.
				State = TdState.Stop;
				m_IsRunning = false;

				// The flag is checked both before and after waiting, so Stop3dThread ends the
				// thread whether it signals the event or closes a window.
				if (m_IsStop3dThread)
					break;

				if (m_IsChanging3dWindow)
				{
					if (Current3dWindow != null)
					{
						// During a window change there is no wait; the window is reopened on the
						// UI thread with the fields saved by the last Open3dWindow call.
						Current3dWindow.Dispatcher.Invoke(() =>
						{
							Open3dWindow(m_3dType, m_MeetingKey, m_MsgId, m_3dOwner, m_MemberKey);
							m_IsChanging3dWindow = false;
						});
					}
					else
					{
					}
				}
				else
				{
					TdThreadResetEvent.WaitOne();
				}

				if (m_IsStop3dThread)
					break;

				State = TdState.Stop;
				bool isRestart = false;
				// Busy loop: each case either moves State forward or sets isRestart to return to
				// the outer loop.
				while (!isRestart)
				{
					switch (State)
					{
						case TdState.Stop:
							// A meeting room without a meeting key, or another reception room
							// without a message id, closes at once with Close3dOk instead of
							// opening a view.
							if (m_3dType == TdWindowType.MeetingRoom)
							{
								if (string.IsNullOrWhiteSpace(m_MeetingKey))
								{
									Current3dWindow.Dispatcher.Invoke(() =>
									{
										State = TdState.Close3dOk;
										RaiseCloseTdWindowEvent();
									});
									isRestart = true;
									break;
								}
							}
							else if (m_3dType == TdWindowType.OtherReceptionRoom)
							{
								if (string.IsNullOrWhiteSpace(m_MsgId))
								{
									Current3dWindow.Dispatcher.Invoke(() =>
									{
										State = TdState.Close3dOk;
										RaiseCloseTdWindowEvent();
									});
									isRestart = true;
									break;
								}
							}

							// Any earlier view is closed before InitView attaches to the handle
							// and size published by Window_Loaded.
							m_3dInterface.CloseView();

							bool bOk = m_3dInterface.InitView((ulong)TdWindowPtr, TdWindowWidth, TdWindowHeight);

							if (bOk)
							{
								// Colon-framed fields: language L, hint H and state S give
								// ":L:H:S:".
								IntPtr packet = Marshal.StringToHGlobalAnsi(
	":" + GlobalData.LanguageCode +
	":" + GlobalData.SceneHint +
	":" + GlobalData.SceneHintState +
	":");
								m_3dInterface.SendEvent((uint)EPacketProtocol.TD_RENDER_TEXT, (sbyte*)packet);

								State = TdState.Running;
								m_FrameTime = DateTime.Now;
								m_IsRunning = true;

								string strData;
								strData = "";

								IntPtr memberKey = Marshal.StringToHGlobalAnsi(m_MemberKey);
								// A null key or id is passed as IntPtr.Zero; the FreeHGlobal calls
								// below do nothing for zero.
								IntPtr meetingKey = m_MeetingKey == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(m_MeetingKey);
								IntPtr msgId = m_MsgId == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(m_MsgId);

								IntPtr uuidInfo = Marshal.StringToHGlobalAnsi(
	":" + m_MeetingKey +
	":" + GlobalData.UserDetailInfo.id +
	":");

								// strData is always empty here, so each Send call receives an
								// empty data string.
								IntPtr strDataInfo = Marshal.StringToHGlobalAnsi(strData);

								// OtherReceptionRoom uses the meeting call with m_MeetingKey;
								// m_MsgId only serves the earlier check.
								switch (m_3dType)
								{
									case TdWindowType.MeetingRoom:
										m_3dInterface.Send3DMeeting((sbyte*)strDataInfo, (sbyte*)memberKey, (sbyte*)meetingKey);
										break;
									case TdWindowType.LSRoom:
										m_3dInterface.SendEvent((uint)EPacketProtocol.TD_MERGE_GAME, (sbyte*)uuidInfo);
										break;
									case TdWindowType.SetTdImage:
										m_3dInterface.Send3DPeopleDressUp((sbyte*)strDataInfo, (sbyte*)memberKey);
										break;
									case TdWindowType.ReceptionRoom:
										m_3dInterface.Send3DMyZone((sbyte*)strDataInfo, (sbyte*)memberKey);
										break;
									case TdWindowType.OtherReceptionRoom:
										m_3dInterface.Send3DMeeting((sbyte*)strDataInfo, (sbyte*)memberKey, (sbyte*)meetingKey);
										break;
								}

								Marshal.FreeHGlobal(memberKey);
								Marshal.FreeHGlobal(meetingKey);
								Marshal.FreeHGlobal(msgId);
								Marshal.FreeHGlobal(packet);
								Marshal.FreeHGlobal(uuidInfo);
								Marshal.FreeHGlobal(strDataInfo);
							}
							else
							{
								// Failure skips Running: the close event fires with CreateFail,
								// which Close3dWindow accepts.
								State = TdState.CreateFail;
								Current3dWindow.Dispatcher.Invoke(() =>
								{
									RaiseCloseTdWindowEvent();
								});
								isRestart = true;
							}
							break;

						case TdState.Running:

							// m_IsRunning is set only after a successful init; otherwise this
							// branch idles 50 ms per check.
							if (m_IsRunning)
							{
								// At most one crop result is reported per frame, and a local
								// picture is handled first when both flags are set.
								if (m_IsChooseLocalPicOk)
								{
									m_IsChooseLocalPicOk = false;
									m_3dInterface.UsePhotoCropFinish();
								}
								else if (m_IsTakePhotoOk)
								{
									m_IsTakePhotoOk = false;
									m_3dInterface.UseCameraPhotoCropFinish();
								}

								//会议场景Run
								if (Current3dWindow != null)
									Current3dWindow.Dispatcher.Invoke(() =>
									{
										m_3dInterface.Run();
									});
							}
							else
							{
								Thread.Sleep(50);
							}

							break;
						case TdState.StartCloseWindow:
							// Reached when Window_Closing or TD_EXIT_3D sets StartCloseWindow;
							// Close3dOk lets the next Window_Closing pass through.
							m_3dInterface.CloseView();
							State = TdState.Close3dOk;
							if (Current3dWindow != null)
								Current3dWindow.Dispatcher.Invoke(() =>
								{
									RaiseCloseTdWindowEvent();
								});
							isRestart = true;
							break;
					}
				}
			}
		}

		internal class MeetingSceneEventListener : twMeeting3DEventListener
		{
			public override unsafe void OnEvent(twMeeting3DEvent e)
			{
				// The base handler runs first, then the packet protocol selects a handler;
				// protocols not listed are ignored.
				base.OnEvent(e);

				switch (e.GetPacketProtocol())
				{
					case (uint)EPacketProtocol.TD_OPEN_FILE_DIALOG:
						SelectLocalImage(e);
						break;
					case (uint)EPacketProtocol.TD_START_TAKE_PHOTO:
						CameraImage(e);
						break;
					case (uint)EPacketProtocol.TD_EXIT_3D:
						// Only the state changes here; the worker's inner loop sees it on its next
						// check and performs the close.
						Application.Current.Dispatcher.Invoke(() =>
						{
							MeetingSceneManager.Instance.State = TdState.StartCloseWindow;
						});
						break;
					case (uint)EPacketProtocol.TD_SHOW_CAMERA_PLUG_FLOW_WINDOW:
						CameraPlugFlow(e);
						break;
					case (uint)EPacketProtocol.TD_CRASH_THE_SYSTEM:
						break;
					case (uint)EPacketProtocol.TD_SHOW_SAVE_FILE_DIALOG:
						SaveSceneImage(e);
						break;
					case (uint)EPacketProtocol.TD_CHANGE_VIEW_MODE:
						break;
					case (uint)EPacketProtocol.TD_SHOW_WORD_INTRODUCE:
						{
							// The same text goes into both hint fields, which the next Stop pass
							// sends in the render text packet.
							nint textPtr = (nint)e.ReadString();
							string comm = Marshal.PtrToStringAnsi(textPtr);
							Application.Current.Dispatcher.Invoke(() =>
							{
								GlobalData.SceneHintState = comm;
								GlobalData.SceneHint = comm;
							});
						}
						break;
					case (uint)EPacketProtocol.TD_OPEN_PHOTO_DIALOG_EX:
						SelectLocalImageEx(e);
						break;
					case (uint)EPacketProtocol.TD_MERGE_CAMERA:
						CameraImageEx(e);
						break;
					case (uint)EPacketProtocol.TD_GET_USER_NAME:
						GetUserName(e);
						break;
				}
			}

			private unsafe void SelectLocalImage(twMeeting3DEvent e)
			{
				// EditImage stops a second file dialog from opening while one is shown and is
				// cleared afterwards whatever the result.
				if (!MeetingSceneManager.Instance.EditImage)
				{
					MeetingSceneManager.Instance.EditImage = true;
					int width = e.ReadInt32();
					int height = e.ReadInt32();
					nint textPtr = (nint)e.ReadString();
					string filename = Marshal.PtrToStringAnsi(textPtr);

					Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
					openFileDialog.Filter = "Image|*.jpg;*.png";
					openFileDialog.Multiselect = false;

					if (openFileDialog.ShowDialog() == true)
					{
						// The preview writes to the engine's file name under the roaming media
						// directory; only a confirmed dialog sets the flag the worker reports to
						// the engine.
						var preview = new ImagePreview(openFileDialog.FileName, Path.Combine(MeetingBar.Universals.Utility.RoamingMediaDir, filename));
						bool? dialogResult = preview.ShowDialog();
						if (dialogResult == true)
						{
							MeetingSceneManager.Instance.m_IsChooseLocalPicOk = true;
						}
					}
					MeetingSceneManager.Instance.EditImage = false;
				}
			}

			private unsafe void SelectLocalImageEx(twMeeting3DEvent e)
			{
				if (!MeetingSceneManager.Instance.EditImage)
				{
					MeetingSceneManager.Instance.EditImage = true;
					nint textPtr = (nint)e.ReadString();
					string filenamePara = Marshal.PtrToStringAnsi(textPtr);

					string[] paras = filenamePara.Split(':');
					int width = 16;
					int height = 9;
					string filename = string.Empty;
					string cropMode = "1";

					try
					{
						// Index 1 is the crop mode, 2 and 3 the width and height, and 4 the file
						// name, so "x:2:4:3:a.png" gives mode 2 and a.png. A short or malformed
						// list stops at the first failing field and keeps the defaults from there,
						// so "x:2" keeps mode 2 and an empty file name.
						cropMode = paras[1];
						width = int.Parse(paras[2]);
						height = int.Parse(paras[3]);
						filename = paras[4];
					}
					catch
					{
					}

					Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
					openFileDialog.Filter = "Image|*.jpg;*.png";
					openFileDialog.Multiselect = false;

					if (openFileDialog.ShowDialog() == true)
					{
						var preview = new ImagePreviewCanClip(openFileDialog.FileName, Path.Combine(MeetingBar.Universals.Utility.RoamingMediaDir, filename), cropMode);
						bool? dialogResult = preview.ShowDialog();
						if (dialogResult == true)
						{
							MeetingSceneManager.Instance.m_IsChooseLocalPicOk = true;
						}
					}
					MeetingSceneManager.Instance.EditImage = false;
				}
			}

			private unsafe void CameraImage(twMeeting3DEvent e)
			{
				int width = e.ReadInt32();
				int height = e.ReadInt32();
				nint textPtr = (nint)e.ReadString();
				string filename = Marshal.PtrToStringAnsi(textPtr);

				// The photo is saved under the roaming media directory with the engine's file
				// name; a confirmed dialog sets the flag the worker passes on.
				var preview = new CameraPreview(Path.Combine(MeetingBar.Universals.Utility.RoamingMediaDir, filename));
				bool? dialogResult = preview.ShowDialog();
				if (dialogResult == true)
				{
					MeetingSceneManager.Instance.m_IsTakePhotoOk = true;
				}
			}

			private unsafe void CameraImageEx(twMeeting3DEvent e)
			{
				nint textPtr = (nint)e.ReadString();
				string filenamePara = Marshal.PtrToStringAnsi(textPtr);

				// Same field layout and defaults as SelectLocalImageEx.
				string[] paras = filenamePara.Split(':');
				int width = 16;
				int height = 9;
				string filename = string.Empty;
				string cropMode = "1";

				try
				{
					cropMode = paras[1];
					width = int.Parse(paras[2]);
					height = int.Parse(paras[3]);
					filename = paras[4];
				}
				catch
				{
				}

				var preview = new CameraPreview(Path.Combine(MeetingBar.Universals.Utility.RoamingMediaDir, filename));
				bool? dialogResult = preview.ShowDialog();
				if (dialogResult == true)
				{
					MeetingSceneManager.Instance.m_IsTakePhotoOk = true;
				}
			}

			private unsafe void CameraPlugFlow(twMeeting3DEvent e)
			{
				nint textPtr = (nint)e.ReadString();
				string username = Marshal.PtrToStringAnsi(textPtr);

				var cameraSelection = new CameraSelection();
				// Confirming starts a live show with the chosen camera and the engine's user name;
				// cancelling tells the engine to exit it.
				bool? dialogResult = cameraSelection.ShowDialog();
				if (dialogResult == true)
				{
					IntPtr name = Marshal.StringToHGlobalAnsi(cameraSelection.CameraName);
					IntPtr username2 = Marshal.StringToHGlobalAnsi(username);

					MeetingSceneManager.Instance.m_3dInterface.StartLiveShow((sbyte*)name, (sbyte*)username2);
					Marshal.FreeHGlobal(name);
					Marshal.FreeHGlobal(username2);
				}
				else
				{
					MeetingSceneManager.Instance.m_3dInterface.ExitLiveShow();
				}
			}

			private unsafe void SaveSceneImage(twMeeting3DEvent e)
			{
				nint textPtr = (nint)e.ReadString();
				string imgSource = Marshal.PtrToStringAnsi(textPtr);
				// BeginInvoke returns at once, so the engine callback does not wait for the save
				// to finish.
				Application.Current.Dispatcher.BeginInvoke(
				new Action(() =>
				{
					MeetingBar.Universals.ImageManipulation.SaveImage(imgSource);
				}));
			}

			private unsafe void ShowHideContentBorder(twMeeting3DEvent e)
			{
				// Only screens wider than 1280 respond; "1" creates and shows a new border, "2"
				// hides the last one, and other values do nothing.
				if (MeetingBar.Universals.Utility.ScreenWidth > 1280)
				{
					nint textPtr = (nint)e.ReadString();
					string comm = Marshal.PtrToStringAnsi(textPtr);

					Application.Current.Dispatcher.Invoke(
					new Action(() =>
					{
						if (comm == "1")
						{
							cb = new ContentBorder();
							cb.Show();
						}
						else if (comm == "2")
						{
							if (cb != null)
							{
								cb.Hide();
							}
						}
						else
						{

						}
					}));
				}
			}

			private unsafe void GetUserName(twMeeting3DEvent e)
			{
				nint uuidPtr = (nint)e.ReadString();
				string uuid = Marshal.PtrToStringAnsi(uuidPtr);
				string realName = string.Empty;

				// Answers only for the signed-in user's own id with a non-blank name; the engine's
				// uuid pointer is sent back unchanged and the name goes as UTF-8.
				if (uuid == GlobalData.UserDetailInfo.id)
				{
					realName = GlobalData.UserDetailInfo.realName;

					if (!string.IsNullOrWhiteSpace(realName))
					{
						nint namePtr = MeetingSceneManager.Instance.MarshalManagedToNative(realName);
						MeetingSceneManager.Instance.m_3dInterface.SendUUIDName((sbyte*)uuidPtr, (sbyte*)namePtr);
						Marshal.FreeHGlobal(namePtr);
					}
				}
			}
		}

		/// <summary>
		/// 打开3d形象窗口
		/// </summary>
		internal void Open3dWindow(TdWindowType type, string meetingKey, string msgId, Window owner, string memberKey = "")
		{
			// Stored for the worker, which reads them on its next Stop pass.
			m_3dType = type;

			m_MeetingKey = meetingKey;

			m_MsgId = msgId;

			m_3dOwner = owner;

			m_MemberKey = memberKey;

			//目前需要先关闭当前会议室才能进入另一个会议室。
			if (Current3dWindow != null)
			{
				// Opening the same kind of window again only restores and focuses it; any other
				// combination shows a hint and opens nothing.
				if ((type == TdWindowType.SetTdImage && Current3dWindow.WindowType == TdWindowType.SetTdImage)
					|| (type == TdWindowType.ReceptionRoom && Current3dWindow.WindowType == TdWindowType.ReceptionRoom)
					|| (type == TdWindowType.MeetingRoom && Current3dWindow.WindowType == TdWindowType.MeetingRoom)
					)
				{
					Current3dWindow.WindowState = WindowState.Normal;
					Current3dWindow.Focus();
				}
				else
				{

					// Built from two parts: a MeetingRoom request over a ReceptionRoom gives
					// 进入会议室，必须先退出当前会客室!
					string hintString = "";
					switch (type)
					{
						case TdWindowType.MeetingRoom:
							{
								if (Current3dWindow.WindowType == TdWindowType.MeetingRoom)
								{
									hintString += "进入其他会议室";
								}
								else
								{
									hintString += "进入会议室";
								}
							}
							break;
						case TdWindowType.SetTdImage:
							{
								hintString += "进入设置3D形象窗口";
							}
							break;
						case TdWindowType.ReceptionRoom:
							{
								hintString += "进入会客室";
							}
							break;
						default:
							break;
					}
					hintString += "，必须先退出当前";

					switch (Current3dWindow.WindowType)
					{
						case TdWindowType.MeetingRoom:
							{
								hintString += "会议室";
							}
							break;
						case TdWindowType.SetTdImage:
							{
								hintString += "设置3D形象窗口";
							}
							break;
						case TdWindowType.ReceptionRoom:
							{
								hintString += "会客室";
							}
							break;
						default:
							break;
					}
					hintString += "!";
					MeetingBar.Views.InfoBox.Show(hintString, "", MessageBoxButton.OK);
				}
			}
			else
			{
				// The window constructor reads the current change flag to decide between a fresh
				// start and a window change.
				MeetingScene window = new MeetingScene(type, meetingKey, m_IsChanging3dWindow);
				window.Owner = owner;
				window.Show();
			}
		}

		/// <summary>
		/// 停止会议场景线程
		/// </summary>
		internal void Stop3dThread()
		{
			// With a window open, closing it runs the close handshake, after which the worker's
			// next pass sees the flag; with none open, the event wakes the waiting worker so it
			// can see the flag.
			m_IsStop3dThread = true;

			if (Current3dWindow != null)
			{
				Current3dWindow.Close();
			}
			else
			{
				TdThreadResetEvent.Set();
			}
		}

		public IntPtr MarshalManagedToNative(string str)
		{
			// Null or whitespace gives IntPtr.Zero. Otherwise the UTF-8 bytes plus a zero
			// terminator are copied into a new HGlobal block that the caller frees, so "ab" takes
			// 3 bytes.
			if (string.IsNullOrWhiteSpace(str))
				return IntPtr.Zero;

			byte[] byteArray = Encoding.UTF8.GetBytes(str);

			IntPtr unmanagedPtr = Marshal.AllocHGlobal(byteArray.Length + 1);
			Marshal.Copy(byteArray, 0, unmanagedPtr, byteArray.Length);
			Marshal.WriteByte(unmanagedPtr, byteArray.Length, 0);

			return unmanagedPtr;
		}

		/// <summary>
		/// 关闭3d窗口事件委托
		/// </summary>
		internal delegate void CloseTdWindowEventHandler();
		private void RaiseCloseTdWindowEvent()
		{
			// Calls each subscribed window's Close3dWindow; every caller in this class invokes it
			// through a window's dispatcher.
			CloseTdWindowEvent?.Invoke();
		}
	}
}
