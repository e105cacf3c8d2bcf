/*
 * A window that hands itself to its windowState element in the constructor. Pressing the left
 * mouse button drags it, and the empty catch swallows the exception DragMove throws when the left
 * button is not down.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.ViewModels.AccountViewModels;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Complaint.xaml 的交互逻辑
    /// </summary>
    public partial class Complaint : Window
    {
        public Complaint()
        {
            InitializeComponent();
            this.windowState.Window = this;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
