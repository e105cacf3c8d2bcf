/*
 * Wraps a text box and mirrors each change into Txt untrimmed. It also raises TextChanged carrying
 * the trimmed text for listeners.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// SearchBox.xaml 的交互逻辑
    /// </summary>
    public partial class SearchBox : UserControl
    {
        public SearchBox()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Txt = txtSearch.Text;
            TextChanged?.Invoke(this, new TextChangedArgs { SearchText = txtSearch.Text.Trim() });
        }

        public string Txt { get; set; }

        public event EventHandler<TextChangedArgs> TextChanged;

    }
}
