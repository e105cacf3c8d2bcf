namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// 3D窗口类型
    /// </summary>
    public enum TdWindowType
    {
        MeetingRoom,
        SetTdImage,
        ReceptionRoom,
        OtherReceptionRoom,
        LSRoom
    }

    /// <summary>
    /// 3D场景线程状态
    /// </summary>
    public enum TdState
    {
        None,
        Init,
        Stop,
        Running,
        StartCloseWindow,
        ClosingWindow,
        Close3dOk,
        CreateFail,
        OpenGLVersionError
    }

    /// <summary>
    /// 摄像头格式
    /// </summary>
    public enum enAppCameraFormat
    {
    }
}
