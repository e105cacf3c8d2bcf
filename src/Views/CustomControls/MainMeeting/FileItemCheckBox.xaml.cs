/*
 * A file row with a file-type icon, name, size and a selection image. Callers drive the selection:
 * a click on the row only raises SelectChanged, and the image changes only through SetState. The
 * file fields are dependency properties, and the name and size ones push their values into the
 * text blocks when they change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MeetingBar.Universals;
using MeetingBar.Models.FileModels;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// Interaction logic for FileItemCheckBox.xaml
    /// </summary>
    public partial class FileItemCheckBox : UserControl
    {
        /// <summary>
        /// Backing field for State. Assigning State directly does not update the selector image.
        /// </summary>
        private SelectState state;

        /// <summary>
        /// Construtor
        /// </summary>
        public FileItemCheckBox()
        {
            InitializeComponent();
            this.Loaded += FileItemCheckBox_Loaded;
        }

        /// <summary>
        /// CheckBox state
        /// </summary>
        public SelectState State
        {
            get { return state; }
            set
            {
                this.state = value;
            }
        }

        /// <summary>
        /// Set state and the matching selector image
        /// </summary>
        /// <param name="ss"></param>
        public void SetState(SelectState ss)
        {
            State = ss;
            String ImageResString = "member_free";
            switch (ss)
            {
                case SelectState.CanSelect:
                    ImageResString = "member_free";
                    break;
                case SelectState.CanUnselect:
                    ImageResString = "member_chosen";
                    break;
                default:
                    break;
            }
            imgSelector.Source = FindResource(ImageResString) as ImageSource;
        }

        /// <summary>
        /// The icon resource key comes from FileOperations.GetFileType(FileName). It is resolved
        /// only at load, so a FileName set later does not change the icon.
        /// </summary>
        private void FileItemCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            imgFileType.Source = FindResource(FileOperations.GetFileType(FileName)) as ImageSource;
        }

        private void ImgSelector_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// File check box selected event
        /// </summary>
        public event EventHandler SelectChanged;

        /// <summary>
        /// Raises SelectChanged with null event args and leaves State unchanged. The subscriber
        /// decides the new state.
        /// </summary>
        private void BorderMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectChanged != null)
            {
                SelectChanged(this, null);
            }
        }

        /// <summary>
        /// Get or set file uir
        /// </summary>
        public String FileUri
        {
            get { return GetValue(FileUriProperty) as String; }
            set { SetValue(FileUriProperty, value); }
        }

        /// <summary>
        /// Get or set file size
        /// </summary>
        public String FileSize
        {
            get { return GetValue(FileSizeProperty) as String; }
            set { SetValue(FileSizeProperty, value); }
        }

        /// <summary>
        /// Get or set file date
        /// </summary>
        public String FileDate
        {
            get { return GetValue(FileDateProperty) as String; }
            set { SetValue(FileDateProperty, value); }
        }

        /// <summary>
        /// Get or set file name
        /// </summary>
        public String FileName
        {
            get { return GetValue(FileNameProperty) as String; }
            set { SetValue(FileNameProperty, value); }
        }

        #region Register Dependency Properties

        /// <summary>
        /// Register file uri as depency property
        /// </summary>
        public static readonly DependencyProperty FileUriProperty =
            DependencyProperty.Register("FileUri", typeof(String), typeof(FileItemCheckBox),
            new FrameworkPropertyMetadata((d, e) =>
            {
            }));

        /// <summary>
        /// Register file size as depency property
        /// </summary>
        public static readonly DependencyProperty FileSizeProperty =
            DependencyProperty.Register("FileSize", typeof(String), typeof(FileItemCheckBox),
            new FrameworkPropertyMetadata((d, e) =>
            {
                // Null or empty values leave the text unchanged. Otherwise the string is parsed as
                // a number (for example "2048" becomes 2048.0) and formatted by
                // FileOperations.GetFileSize.
                if (e.NewValue != null)
                {
                    if (!string.IsNullOrEmpty(e.NewValue.ToString()))
                        (d as FileItemCheckBox).txtFileSize.Text =FileOperations.GetFileSize(Double.Parse(e.NewValue.ToString()));
                }
            }));

        /// <summary>
        /// Register file date as depency property
        /// </summary>
        public static readonly DependencyProperty FileDateProperty =
            DependencyProperty.Register("FileDate", typeof(String), typeof(FileItemCheckBox),
            new FrameworkPropertyMetadata((d, e) =>
            {
            }));

        /// <summary>
        /// Register file name as depency property
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(String), typeof(FileItemCheckBox),
            new FrameworkPropertyMetadata((d, e) =>
            {
                // Copies the new name straight into the text block on each change.
                FileItemCheckBox f = d as FileItemCheckBox;
                f.txtFileName.Text = e.NewValue.ToString();
            }));

        #endregion

    }
}
