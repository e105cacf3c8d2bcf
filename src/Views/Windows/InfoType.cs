namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// The mode of the TransferInfo dialog.
    /// </summary>
    public enum InfoType
    {
        None,
        Quit,
        Transfer,
        ConfirmTransfer
    }
}
