/*
 * Draws one seat that sits on a Canvas and shows either an occupant's image and name or an
 * empty-seat image. Left and Top wrap the Canvas attached properties, so setting them moves the
 * seat within its Canvas parent, and IsSelected records whether an occupant is set.
 */
using MeetingBar.Universals;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// Seat.xaml 的交互逻辑
    /// </summary>
    public partial class Seat : UserControl
    {
        public bool IsSelected = false;
        public Seat()
        {
            InitializeComponent();
        }

        public double Left
        {
            get { return (double)GetValue(Canvas.LeftProperty); }
            set { SetValue(Canvas.LeftProperty, value); }
        }

        public double Top
        {
            get { return (double)GetValue(Canvas.TopProperty); }
            set { SetValue(Canvas.TopProperty, value); }
        }

        /// <summary>
        /// 设置有人的座位
        /// </summary>
        public void SetOne(string name , string id)
        {
            imgSeat.Source = FindResource("have_body_seat") as ImageSource;
            txtName.Text = name;
            // The occupant's id is kept in Uid; SetNoOne clears the name and the flag but leaves
            // Uid as it was.
            Uid = id;
            IsSelected = true;
        }

        /// <summary>
        /// 设置没人的座位
        /// </summary>
        public void SetNoOne()
        {
            imgSeat.Source = FindResource("nobody_seat") as ImageSource;
            txtName.Text = string.Empty;
            IsSelected = false;
        }

        /// <summary>
        /// 设置特殊坐席
        /// </summary>
        public void SetSpecial()
        {
            // The special badge is only shown here; no member of this class hides it again.
            imgSpecial.Visibility = Visibility.Visible;
        }
    }
}
