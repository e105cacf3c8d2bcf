namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// The selector state of a selectable item; CanSelect is the default.
    /// </summary>
    public enum SelectState
    {
        CanSelect,
        CanUnselect,
        CanDelete,
        Selected
    }
}
