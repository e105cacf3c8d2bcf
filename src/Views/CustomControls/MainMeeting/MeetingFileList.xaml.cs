/*
 * Shows one meeting file list, either cloud or local depending on the constructor tag, with the
 * view model from FileViewModel.Instance as its DataContext. On load, the tag picks the source.
 * Cloud files are fetched asynchronously and the empty-list hint is refreshed in the callback.
 * Local files are read and the hint is refreshed right away. Events raised by the child FileItem
 * controls (delete, download, rename, open folder) are handled here. Loading, item setup and
 * deletion branch on the tag, so a tag other than "cloud" or "local" leaves them doing nothing.
 */
using MeetingBar.Models.FileModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.FileViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// MeetingFileList.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingFileList : UserControl
    {
        FileViewModel fvm = null;
        string fileTag = "cloud";

        /// <summary>
        /// The tag is fixed for the life of the control; the upload button and the item category
        /// follow from it.
        /// </summary>
        public MeetingFileList(string tag="cloud")
        {
            InitializeComponent();
            this.fileTag = tag;
            fvm = FileViewModel.Instance;
            this.DataContext = fvm;
            this.Loaded += MeetingFileList_Loaded;
            
        }

        private void MeetingFileList_Loaded(object sender, RoutedEventArgs e)
        {
            if(fileTag == "cloud")
            {
                btnUpload.Visibility = System.Windows.Visibility.Visible;
                fvm.GetMeetingFilesAsync("", (ok) => {
                    // Runs only after the fetch completes, so lvFiles.Items.Count already reflects
                    // the loaded files.
                    ShowHint();
                });
            }else if(fileTag == "local")
            {
                btnUpload.Visibility = System.Windows.Visibility.Hidden;
                fvm.GetLocalMeetingFiles();
                ShowHint();
            }
        }

        void ShowHint()
        {
            // The hint is visible exactly when the list is empty, for example after the last file
            // has been deleted.
            if (lvFiles.Items.Count > 0)
            {
                fileHint.Visibility = Visibility.Hidden;
            }
            else
            {
                fileHint.Visibility = Visibility.Visible;
            }
        }


        private void SearchBox_TextChanged(object sender, TextChangedArgs e)
        {
            try
            {
                // Replaces the list's items with the search result for the typed text.
                lvFiles.ItemsSource = fvm.SearchFiles(e.SearchText);
            }
            catch
            {
            }
        }

        private void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            string resAll = FindResource("ResAll").ToString();
            string resDoc = FindResource("ResDoc").ToString();
            string resImage = FindResource("ResImage").ToString();
            string resVideo = FindResource("ResVideo").ToString();
            string resLimitFile = FindResource("ResFileSize100M").ToString();
            // The filter is a sequence of label|patterns pairs. The first entry combines all of
            // the document, image and video extensions listed separately after it.
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = resAll + "|*.jpg;*.png;*.mp4;*.avi;*.rmvb;*.doc;*.docx;*.ppt;*.pptx;*.xlsx;*.xls;*.pdf|"+resDoc+"|*.doc;*.docx;*.ppt;*.pptx;*.xlsx;*.xls;*.pdf|"+resImage+"|*.jpg;*.png|"+resVideo+"|*.mp4;*.avi;*.rmvb"
            };
            ofd.Title = FindResource("ResUploadfile").ToString();
            if (ofd.ShowDialog() == true)
            {
                FileInfo fi = new FileInfo(ofd.FileName);

                // 1024 * 1024 * 100 = 104,857,600 bytes. A file of exactly that size is uploaded,
                // and one byte more shows the size-limit message instead.
                if (fi.Length > 1024 * 1024 * 100)
                {
                    InfoBox.Show(resLimitFile);
                }
                else
                {
                    // When the upload finishes, the cloud list is fetched again so the new file
                    // appears and the hint is updated.
                    UploadDownload.UploadFileAsync(ofd.FileName, ModeType.member,
                 (file) =>
                 {
                     fvm.GetMeetingFilesAsync("", (ok) => {
                         ShowHint();
                     });
                 });
                }
            }
        }

        /// <summary>
        /// Re-raises a copy of the wheel event as a bubbling MouseWheel event starting at the
        /// ListView, so its ancestors also receive the scroll. The original event is not marked
        /// handled.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            });
        }

        /// <summary>
        /// Each FileItem takes its category from this list's tag as it loads, so the same item
        /// template serves both cloud and local lists.
        /// </summary>
        private void FileItem_Loaded(object sender, RoutedEventArgs e)
        {
           var fi = sender as FileItem;
            if(fileTag == "cloud")
            {
                fi.Category = FileItem.FileCategory.CloudFile;
            }else if(fileTag == "local")
            {
                fi.Category = FileItem.FileCategory.LocalFile;
            }
        }

        private void FileItem_DeleteFile(object sender, EventArgs e)
        {
            string resDoDeleteFile = FindResource("ResDoDeleteFile").ToString();
            var fi = sender as FileItem;
            var mbr = InfoBox.Show(resDoDeleteFile + ":" + fi.FileName + "?", "", MessageBoxButton.YesNo);
            if(mbr == MessageBoxResult.Yes)
            {
                if(fileTag=="cloud")
                {
                    // Cloud files are identified by the item's Uid, matched against FileID. The
                    // entry leaves the list only when the server reports success.
                    fvm.DeleteFileAsync(fi.Uid, (ok) => {
                        if (ok)
                        {
                            fvm.MeetingFiles.Remove(fvm.MeetingFiles.FirstOrDefault(f => f.FileID.Equals(fi.Uid)));
                            ShowHint();
                        }
                    });
                }else if(fileTag == "local")
                {
                    // Local files are identified by name inside GlobalData.MeetingFilesDir. The
                    // entry leaves the list only when Utility.DeleteFile returns true.
                    string path = System.IO.Path.Combine(GlobalData.MeetingFilesDir,fi.FileName);
                    if(Utility.DeleteFile(path))
                    {
                        fvm.MeetingFiles.Remove(fvm.MeetingFiles.FirstOrDefault(f => f.FileName.Equals(fi.FileName)));
                        ShowHint();
                    }
                }
            }
        }

        private void FileItem_DownloadFile(object sender, EventArgs e)
        {
            var fi = sender as FileItem;
            // Fetches the file detail first, because the remote FilePath and the name for the
            // local copy both come from it.
            fvm.GetFileDetailAsync(fi.Uid, (file) => {

                string localPath = System.IO.Path.Combine(GlobalData.MeetingFilesDir, file.FileName);
                // The name comes from the server. If combining it with the meeting files directory
                // resolves to a path outside that directory, for example through a name containing
                // ..\, nothing is downloaded.
                if (!IsInsideDir(GlobalData.MeetingFilesDir, localPath))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(file.FilePath))
                {
                    // Progress values are passed to the item's bar, and FileDownloaded is called
                    // only when the download succeeds.
                    DataRequestAdapter.DownloadFileAsync(file.FilePath, localPath, 
                        (v) => {
                        fi.SetBarValue(v);
                    }, (ok) => {
                        if (ok)
                        {
                            fi.FileDownloaded();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Resolves both paths to full form and checks the prefix case-insensitively. The base
        /// always ends with a separator, so with base C:\Files the path C:\Files\a.doc passes but
        /// C:\FilesX\a.doc does not. A path that cannot be resolved counts as outside.
        /// </summary>
        private static bool IsInsideDir(string baseDir, string path)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    root += System.IO.Path.DirectorySeparatorChar;
                }
                string full = System.IO.Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Holds the item whose rename was last started. Starting a rename on another item first
        /// calls ChangeFileName on this one, then tracks the new one.
        /// </summary>
        private FileItem tempItem = null;
        private void FileItem_EditFileName(object sender, EventArgs e)
        {
            if (tempItem != null)
            {
                tempItem.ChangeFileName();
            }
            tempItem = sender as FileItem;
        }

        private void FileItem_FileDir(object sender, EventArgs e)
        {
            // Opens Explorer on the local meeting files directory.
            System.Diagnostics.Process.Start("explorer.exe", GlobalData.MeetingFilesDir);
        }

    }
}
