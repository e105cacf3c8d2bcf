// Stands in for the Meeting3D engine (the native 3D scene engine's managed wrapper), which cannot be had.
// It accepts every call the client makes, draws nothing and raises no engine events by itself.
using System.Threading;

namespace Meeting3D
{
    /// <summary>The engine's protocol ids (values are this stand-in's own).</summary>
    public enum EPacketProtocol : uint
    {
        TD_RENDER_TEXT = 1,
        TD_MERGE_GAME,
        TD_OPEN_FILE_DIALOG,
        TD_START_TAKE_PHOTO,
        TD_EXIT_3D,
        TD_SHOW_CAMERA_PLUG_FLOW_WINDOW,
        TD_CRASH_THE_SYSTEM,
        TD_SHOW_SAVE_FILE_DIALOG,
        TD_CHANGE_VIEW_MODE,
        TD_SHOW_WORD_INTRODUCE,
        TD_OPEN_PHOTO_DIALOG_EX,
        TD_MERGE_CAMERA,
        TD_GET_USER_NAME
    }

    public class twMeeting3DEvent
    {
        public uint GetPacketProtocol() { return 0; }

        public int ReadInt32() { return 0; }

        public unsafe sbyte* ReadString() { return null; }
    }

    public class twMeeting3DEventListener
    {
        public virtual void OnEvent(twMeeting3DEvent e) { }
    }

    public unsafe class twMeeting3DInterface
    {
        public bool Create(sbyte* roamingDataDir) { return true; }

        public void SetMeeting3DEventListener(twMeeting3DEventListener listener) { }

        public bool InitView(ulong hwnd, uint width, uint height) { return true; }

        public void CloseView() { }

        public void ResizeView(uint width, uint height) { }

        /// <summary>Stands for drawing one frame (about 60 a second).</summary>
        public void Run() { Thread.Sleep(16); }

        public void Resume() { }

        public void SendEvent(uint protocol, sbyte* data) { }

        public void Send3DMeeting(sbyte* data, sbyte* memberKey, sbyte* meetingKey) { }

        public void Send3DPeopleDressUp(sbyte* data, sbyte* memberKey) { }

        public void Send3DMyZone(sbyte* data, sbyte* memberKey) { }

        public void UsePhotoCropFinish() { }

        public void UseCameraPhotoCropFinish() { }

        public void StartLiveShow(sbyte* cameraName, sbyte* userName) { }

        public void ExitLiveShow() { }

        public void SendUUIDName(sbyte* uuid, sbyte* utf8Name) { }

        public void OnMouseLeftDown(int x, int y) { }

        public void OnMouseLeftUp(int x, int y) { }

        public void OnMouseRightDown(int x, int y) { }

        public void OnMouseRightUp(int x, int y) { }

        public void OnMouseMove(int x, int y) { }

        public void OnWheel(int x, int y, int notches) { }

        public void OnCharacter(sbyte utf8Byte) { }

        public void OnKeyDown(int key) { }

        public void OnKeyUp(int key) { }
    }
}
