/*
 * A WPF control that shows one file as a row with its name, size, type icon and buttons for
 * preview, download, opening the folder, rename and delete. Setting FileName or FileSize writes
 * straight into the text blocks, and FileName is also split into a base name and an extension for
 * renaming. Category picks which buttons are collapsed. Button clicks raise events that the host
 * handles. Rename is handled here: the first Rename click opens the edit box, and a second click,
 * Enter or the focus leaving sends the rename through FileViewModel.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MeetingBar.Universals;
using MeetingBar.ViewModels.FileViewModels;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// FileItem.xaml 的交互逻辑
    /// </summary>
    public partial class FileItem : UserControl
    {
        /// <summary>
        /// FileUri has an empty change callback, so setting it only stores the value.
        /// </summary>
        public static readonly DependencyProperty FileUriProperty = DependencyProperty.Register("FileUri", typeof(string), typeof(FileItem), new FrameworkPropertyMetadata((d, e) =>
        {
        }));
        public string FileUri
        {
            get
            {
                return GetValue(FileUriProperty) as string;
            }
            set
            {
                SetValue(FileUriProperty, value);
            }
        }

        public static readonly DependencyProperty FileSizeProperty = DependencyProperty.Register("FileSize", typeof(string), typeof(FileItem), new FrameworkPropertyMetadata((d, e) =>
        {
            // Empty or null values are skipped. Any other value must parse with double.Parse
            // before GetFileSize formats it into txtFileSize.
            if (!string.IsNullOrEmpty(e.NewValue as string))
                (d as FileItem).txtFileSize.Text = Universals.FileOperations.GetFileSize(double.Parse(e.NewValue.ToString()));
        }));

        public string FileSize
        {
            get
            {
                return GetValue(FileSizeProperty) as string;
            }
            set
            {
                SetValue(FileSizeProperty, value);
            }
        }

        public static readonly DependencyProperty FileDateProperty = DependencyProperty.Register("FileDate", typeof(string), typeof(FileItem), new FrameworkPropertyMetadata((d, e) =>
        {
        }));
        public string FileDate
        {
            get
            {
                return GetValue(FileDateProperty) as string;
            }
            set
            {
                SetValue(FileDateProperty, value);
            }
        }

        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(FileItem), new FrameworkPropertyMetadata((d, e) =>
        {
            // The full name is shown, and the base name and extension are stored separately. For
            // example, "report.v2.docx" gives fileName "report.v2" and fileType ".docx", because
            // Path.GetExtension splits at the last dot.
            FileItem item = d as FileItem;

            // 给等号左边的属性赋值
            item.txtFileName.Text = e.NewValue.ToString();

            item.fileName = System.IO.Path.GetFileNameWithoutExtension(e.NewValue.ToString());
            item.fileType = System.IO.Path.GetExtension(e.NewValue.ToString());
        }));

        public string FileName
        {
            get
            {
                return GetValue(FileNameProperty) as string;
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        /// <summary>
        /// 文件申明类型
        /// </summary>
        public enum FileCategory
        {
            /// <summary>
            /// 会议详情的文件
            /// </summary>
            DetailFile,
            /// <summary>
            /// 点击上传文件打开的bar调用
            /// </summary>
            CloudFile,
            /// <summary>
            /// 存储本地会议文件的自定义控件
            /// </summary>
            LocalFile,
            /// <summary>
            /// 未知
            /// </summary>
            None
        }

        /// <summary>
        /// True only while the edit box is open and no rename has been sent for it yet. The Rename
        /// click, the Enter key and the focus-loss handlers all check it.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// The last accepted base name without its extension. It is set by the FileName callback,
        /// put back into the edit box after a name that is too long, and replaced only after a
        /// successful rename.
        /// </summary>
        private string fileName = string.Empty;
        private string fileType = string.Empty;

        private FileCategory category;
        /// <summary>
        /// 文件类型
        /// </summary>
        public FileCategory Category
        {
            get { return category; }
            set
            {
                category = value;
                // Button visibility changes as soon as the category is set. For CloudFile the
                // existence check reads txtFileName.Text, so FileName needs to be set first for
                // the check to look up the right file.
                SetFileCategory();
            }
        }

        public FileItem()
        {
            InitializeComponent();
            Loaded += FileItem_Loaded;
        }

        private void FileItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The type icon is chosen once, when the control loads, from the resource key that
            // GetFileType returns for the current FileName. FindResource throws if no resource has
            // that key.
            imgFileType.Source = FindResource(FileOperations.GetFileType(FileName)) as ImageSource;
        }

        /// <summary>
        /// 设置文件申明类型
        /// </summary>
        public void SetFileCategory()
        {
            // Each branch only collapses buttons. Setting a new category later does not bring back
            // buttons that an earlier call hid. The one exception is the open-folder button, which
            // the CloudFile branch can show again.
            if (category == FileCategory.DetailFile)
            {
                btnDeleteFile.Visibility = Visibility.Collapsed;
                btnEditFileName.Visibility = Visibility.Collapsed;
                btnFileDir.Visibility = Visibility.Collapsed;
            }
            else if (category == FileCategory.CloudFile)
            {
                btnPreview.Visibility = Visibility.Collapsed;
                btnFileDir.Visibility = Visibility.Collapsed;

                // A cloud file that already exists under GlobalData.MeetingFilesDir with the
                // displayed name counts as downloaded. In that case the download button is swapped
                // for the open-folder button.
                string fn = System.IO.Path.Combine(GlobalData.MeetingFilesDir, txtFileName.Text);
                if (System.IO.File.Exists(fn))
                {
                    btnDownload.Visibility = Visibility.Collapsed;
                    btnFileDir.Visibility = Visibility.Visible;
                }
            }
            else if (category == FileCategory.LocalFile)
            {
                btnEditFileName.Visibility = Visibility.Collapsed;
                btnPreview.Visibility = Visibility.Collapsed;
                btnDownload.Visibility = Visibility.Collapsed;
            }
            else
            {

            }
        }

        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            if (PreviewFile != null)
                PreviewFile(this, null);
        }

        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar is shown before the event is raised, so the host can report
            // progress through SetBarValue. FileDownloaded hides it again.
            bar.Visibility = Visibility.Visible;
            if (DownloadFile != null)
                DownloadFile(this, null);
        }

        private void BtnFileDir_Click(object sender, RoutedEventArgs e)
        {
            if (FileDir != null)
                FileDir(this, null);
        }

        private void BtnEditFileName_Click(object sender, RoutedEventArgs e)
        {
            // Read before EditFileName, whose handler may already commit this item's edit.
            bool wasEdit = isEdit;
            if (EditFileName != null)
                EditFileName(this, null);

            // The branch depends on the state before the event was raised, not on whatever the
            // handler left in isEdit.
            if (!wasEdit) // isEdit默认为false, 第一次点击编辑按钮进入修改文件名
            {
                // 点击时，隐藏掉txtFileName，让borderEditName变为显示状态
                txtFileName.Visibility = Visibility.Collapsed;
                borderEditName.Visibility = Visibility.Visible;

                // 把文件名放到borderEditName的内容中
                txtEditName.Text = fileName;
                txtEditName.Focus();
                isEdit = !isEdit;
            }
            else
            {
                ChangeFileName();
            }
        }


        public void ChangeFileName()
        {
            if (isEdit)
            {
                // Cleared before the request goes out, so Enter, the focus leaving or a Rename
                // click that follows sends nothing more.
                isEdit = false;
                // UTF-16 gives two bytes for each ordinary character, so the 60-byte limit allows
                // 30 of them. For example, "abc" becomes 6 bytes and is accepted.
                byte[] byteLen = System.Text.Encoding.Unicode.GetBytes(txtEditName.Text.Trim()); //获取文件名长度
                if (byteLen.Length > 60)
                {
                    InfoBox.Show(this.TryFindResource("ResFileNameLength").ToString(), "", MessageBoxButton.OK);
                    txtEditName.Text = fileName;
                    // Puts back the last accepted name. isEdit is already clear, so the next Rename
                    // click goes through the first branch again.
                    return;
                }
                //第二次点击编辑按钮进入文件重命名逻辑
                //文本框焦点丢失也会进入重命名逻辑
                FileViewModel.Instance.RenameFileAsync(this.Uid, txtEditName.Text + fileType, (ok) =>
                {
                    // 修改名字，会直接关闭显示框
                    borderEditName.Visibility = Visibility.Collapsed;
                    txtFileName.Visibility = Visibility.Visible;
                    // A refused rename keeps the old name.
                    if (ok)
                    {
                        // Runs only when the rename succeeded. The extension is added back, so
                        // "notes" with fileType ".pdf" shows as "notes.pdf".
                        txtFileName.Text = txtEditName.Text + fileType;
                        fileName = txtEditName.Text;
                    }
                });
            }
        }

        private void BtnDeleteFile_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteFile != null)
                DeleteFile(this, null);
        }

        /// <summary>
        /// Sets the progress shown by the bar that BtnDownload_Click made visible.
        /// </summary>
        public void SetBarValue(double v)
        {
            bar.Value = v;
        }


        /// <summary>
        /// The host calls this when a download finishes. It puts the row into the same state
        /// SetFileCategory uses for a cloud file that already exists locally.
        /// </summary>
        public void FileDownloaded()
        {
            //下载完成后修改按钮状态
            btnDownload.Visibility = Visibility.Collapsed;
            btnFileDir.Visibility = Visibility.Visible;
            bar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Every event is raised with this item as the sender and null EventArgs. Handlers find out
        /// which file is meant from the sender.
        /// </summary>
        public event EventHandler DeleteFile;
        public event EventHandler DownloadFile;
        public event EventHandler PreviewFile;
        public event EventHandler FileDir;
        public event EventHandler EditFileName;

        private void TxtEditName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //文本框焦点丢失保存文件名
            if (isEdit)
            {
                ChangeFileName();
            }
        }

        private void TxtEditName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //处理enter键点击保存文件名
            if (e.Key == Key.Return)
            {
                // The isEdit guard ensures a rename is sent only while the edit box is open.
                if (isEdit)
                {
                    ChangeFileName();
                }
            }
        }
    }
}
