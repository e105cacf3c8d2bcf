// Stands in for AForge.Video.DirectShow (with the AForge.Video frame event it raises): only the camera parts the
// camera windows use. The device list is always empty, as on a machine with no camera, so no device ever runs.
using System;
using System.Collections;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; private set; }

        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category: none are found.</summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category) { }

        public FilterInfo this[int index] { get { return (FilterInfo)InnerList[index]; } }
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker) { }

        public event AForge.Video.NewFrameEventHandler NewFrame;

        public void Start() { }

        public void SignalToStop() { }
    }
}
