/*
 * Displays one avatar image in a non-resizable window. The constructor stores the image URL, and
 * on Loaded the window adds its state control and loads the image through FileCache's avatar
 * cache.
 */
using System.Windows;
using System.Windows.Controls;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Universals;
using MeetingBar.Views.CustomControls;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// AvatarView.xaml 的交互逻辑
    /// </summary>
    public partial class AvatarView : Window
    {
        private string avatarUrl = string.Empty;

        public AvatarView(string imgUrl)
        {
            InitializeComponent();
            avatarUrl = imgUrl;
            this.Loaded += AvatarView_Loaded;
        }

        private void AvatarView_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState
            {
                Window = this,
                IsExit = false,
                CanResize = false
            };
            gridState.Children.Add(ws);
            // A null or empty URL leaves imgAvatar with no source.
            if (!string.IsNullOrEmpty(avatarUrl)) imgAvatar.Source = FileCache.ImageCache(avatarUrl, FileCache.ImageType.Avatars);
        }
    }
}
