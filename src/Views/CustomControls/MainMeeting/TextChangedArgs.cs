using System;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// Event data holding the trimmed search text.
    /// </summary>
    public class TextChangedArgs : EventArgs
    {
        public string SearchText { get; set; }
    }
}
