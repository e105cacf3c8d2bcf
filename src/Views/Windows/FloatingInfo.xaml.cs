/*
 * Shows a short message that moves 100 units upward over one second and fades out during the
 * second half of that second, then closes itself. Both animations start on Loaded, and closing is
 * tied to the end of the movement.
 */
namespace MeetingBar.Views.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using MeetingBar.Universals;

    /// <summary>
    /// FloatingInfo.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingInfo : Window
    {
        public FloatingInfo(string info)
        {
            this.InitializeComponent();
            this.txtInfo.Text = info;
            this.Loaded += FloatingInfo_Loaded;
        }

        private void FloatingInfo_Loaded(object sender, RoutedEventArgs e)
        {
            TranslateAnimationY();
            OpacityAnimation();
        }

        private void TranslateAnimationY()
        {
            // No From value is set, so the movement starts from the transform's current Y.
            DoubleAnimation animationY = new DoubleAnimation
            {
                To = -100,
                Duration = TimeSpan.FromSeconds(1)
            };
            // The one-second movement ends at the same moment as the fade (0.5 s delay plus 0.5
            // s), so the window closes once it is fully transparent.
            animationY.Completed += (s, e) =>
            {
                this.Close();
            };
            trans.BeginAnimation(TranslateTransform.YProperty, animationY);
        }
        private void OpacityAnimation()
        {
            DoubleAnimation animationOpacity = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromSeconds(0.5),
                BeginTime = TimeSpan.FromSeconds(0.5),
            };
            this.BeginAnimation(UIElement.OpacityProperty, animationOpacity);
        }
    }
}
