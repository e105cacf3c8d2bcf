/*
 * Switches the host's file area between cloud and local lists. A radio button's Checked event
 * bubbles to a StackPanel handler, which reads the button's Tag and replaces the contents of
 * FilesContainer with a new MeetingFileList for that tag. FilesContainer must be assigned by the
 * host first; while it is null, checking a button does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// MeetingFiles.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingFiles : UserControl
    {
        public MeetingFiles()
        {
            InitializeComponent();
            this.Loaded += MeetingFiles_Loaded;
        }

        private void MeetingFiles_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public Grid FilesContainer { get; set; }
        private void StackPanel_Checked(object sender, RoutedEventArgs e)
        {
            if(FilesContainer!= null)
            {
                // OriginalSource is the radio button that was checked, since the handler is
                // attached to the panel that contains the buttons.
                var item = e.OriginalSource as RadioButton;
                if (item.Tag.ToString() == "cloud")
                {
                    // Clearing before adding keeps exactly one list in the container, and each
                    // switch builds a fresh list that loads its files again.
                    FilesContainer.Children.Clear();
                    MeetingFileList mf = new MeetingFileList("cloud");
                    FilesContainer.Children.Add(mf);
                }
                else if (item.Tag.ToString() == "local")
                {
                    FilesContainer.Children.Clear();
                    MeetingFileList mf = new MeetingFileList("local");
                    FilesContainer.Children.Add(mf);
                }
            }
            
        }
    }
}
