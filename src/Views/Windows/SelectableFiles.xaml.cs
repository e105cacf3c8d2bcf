/*
 * Shows the shared file list and lets the user tick files, then returns the picks through
 * ReturnFiles on Confirm. Loading requests the files with an empty argument and shows fileHint
 * when the request reports failure. Each checkbox toggle adds or removes the file's ID in fileIDs
 * and the matching MeetingFile in files, and both lists are passed to the event as they are.
 */
using MeetingBar.Models.FileModels;
using MeetingBar.ViewModels.FileViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// SelectableFiles.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableFiles : Window
    {
        FileViewModel fvm = null;
        /// <summary>
        /// These two lists are kept in parallel: fileIDs gets every picked Uid, while files gets
        /// only the entries found in fvm.MeetingFiles.
        /// </summary>
        List<string> fileIDs = new List<string>();
        List<MeetingFile> files = new List<MeetingFile>();

        public SelectableFiles()
        {
            InitializeComponent();
            // Uses the singleton view model, so MeetingFiles is shared with every other user of
            // FileViewModel.Instance.
            fvm = FileViewModel.Instance;
            this.DataContext = fvm;
            this.Loaded += SelectableFiles_Loaded;
        }

        private void SelectableFiles_Loaded(object sender, RoutedEventArgs e)
        {
            WinState winState = new WinState();
            winState.Window = this;
            winState.IsExit = false;
            winState.CanResize = false;
            gridState.Children.Add(winState);
            fvm.GetMeetingFilesAsync("", (bool ok) =>
            {
                // fileHint is visible after an unsuccessful load and collapsed after a successful
                // one.
                if (ok)
                {
                    fileHint.Visibility = Visibility.Collapsed;
                }
                else
                {
                    fileHint.Visibility = Visibility.Visible;
                }
            });
        }

        public event EventHandler<FileInfos> ReturnFiles;
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The sender is null, and handlers receive the window's own lists rather than copies.
            ReturnFiles?.Invoke(null, new FileInfos() { FileIDs = fileIDs, Files = files });
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        /// <summary>
        /// CanSelect records the file and flips the box to CanUnselect, CanUnselect removes the
        /// file and flips it back, and other states do nothing.
        /// </summary>
        private void FileItemCheckBox_SelectChanged(object sender, EventArgs e)
        {
            FileItemCheckBox fi = sender as FileItemCheckBox;
            if (fi.State == SelectState.CanSelect)
            {
                fileIDs.Add(fi.Uid);
                MeetingFile file = fvm.MeetingFiles.FirstOrDefault(f=>f.FileID.Equals(fi.Uid));
                if (file != null) files.Add(file);
                fi.SetState(SelectState.CanUnselect);
            }
            else if (fi.State == SelectState.CanUnselect)
            {
                MeetingFile file = fvm.MeetingFiles.FirstOrDefault(f => f.FileID.Equals(fi.Uid));
                files.Remove(file);
                fileIDs.Remove(fi.Uid);
                fi.SetState(SelectState.CanSelect);
            }
        }
    }

    public class FileInfos : EventArgs
    {
        public List<string> FileIDs { get; set; }
        public List<MeetingFile> Files { get; set; }
    }


}
