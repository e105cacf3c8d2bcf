using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views
{
    /// <summary>
    /// The client's message box: modal, with the buttons of MessageBoxButton, returning the one pressed.
    /// </summary>
    public partial class InfoBox : Window
    {
        private MessageBoxResult result = MessageBoxResult.None;

        public InfoBox()
        {
            InitializeComponent();
        }

        public static MessageBoxResult Show(string text, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            var box = new InfoBox();
            box.Title = caption;
            box.txtText.Text = text;
            box.btnOK.Tag = MessageBoxResult.OK;
            box.btnYes.Tag = MessageBoxResult.Yes;
            box.btnNo.Tag = MessageBoxResult.No;
            box.btnCancel.Tag = MessageBoxResult.Cancel;
            box.btnOK.Visibility = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? Visibility.Visible : Visibility.Collapsed;
            box.btnYes.Visibility = box.btnNo.Visibility = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            box.btnCancel.Visibility = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            box.btnYes.IsDefault = button != MessageBoxButton.OK && button != MessageBoxButton.OKCancel;
            box.ShowDialog();
            // Closing the window without a button counts as Cancel, or as No where there is no Cancel.
            if (box.result == MessageBoxResult.None)
                return button == MessageBoxButton.YesNo ? MessageBoxResult.No : button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            return box.result;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            result = (MessageBoxResult)((Button)sender).Tag;
            Close();
        }
    }
}
