using System.Windows;

namespace MeetingBar.MeetingScenes
{
    /// <summary>
    /// ContentBorder.xaml 的交互逻辑
    /// </summary>
    public partial class ContentBorder : Window
    {
        public ContentBorder()
        {
            InitializeComponent();
        }
    }
}
