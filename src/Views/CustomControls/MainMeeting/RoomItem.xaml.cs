/*
 * Shows one meeting room as a card: name, capacity with a "member" label, and a validity date
 * range, all set through dependency properties. Property change callbacks copy the name and
 * capacity into text blocks. The dates are formatted once in the Loaded handler. Administrators
 * see an edit icon that opens an inline editor. That editor sends the rename through
 * MeetingRoomsViewModel, using this element's Uid as the room id. Hovering swaps the divider line
 * for a border.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Universals;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// RoomItem.xaml 的交互逻辑
    /// </summary>
    public partial class RoomItem : UserControl
    {
        /// <summary>
        /// Static, so all instances share the label, and each constructor re-reads it from
        /// resources.
        /// </summary>
        static string mem;
        /// <summary>
        /// Toggled, not set, in every path of ChangeRoomName, so each commit returns it to false.
        /// </summary>
        bool isEdit = false;
        /// <summary>
        /// Created in Loaded, so the hover handlers only have a colour once the item has loaded.
        /// </summary>
        Brush brush;
        MeetingRoomsViewModel mrvm;
        public RoomItem()
        {
            InitializeComponent();
            this.Loaded += RoomItem_Loaded;
            mem = this.TryFindResource("ResMember").ToString();
        }

        private void RoomItem_Loaded(object sender, RoutedEventArgs e)
        {
            mrvm = MeetingRoomsViewModel.Instance;
            // Runs only on load, so dates changed after loading do not update the text.
            SetDate();
            brush = new BrushConverter().ConvertFromString("#CCCCCC") as Brush;
            if (GlobalData.IsAdmin)
            {
                imgEditName.Visibility = Visibility.Visible;
            }
            else
            {
                imgEditName.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Both strings must parse, or txtDate keeps its previous text. In the format, "/" is the
        /// culture's date separator.
        /// </summary>
        private void SetDate()
        {
            DateTime avaTime;
            DateTime expTime;
            if (DateTime.TryParse(AvailabilityDate, out avaTime) && DateTime.TryParse(ExpiryDate,out expTime))
            {
                txtDate.Text = avaTime.ToString("yyyy/MM/dd") + "-" + expTime.ToString("yyyy/MM/dd");
            }
        }

        public string RoomName
        {
            get => this.GetValue(RoomNameProperty) as string;
            set => this.SetValue(RoomNameProperty, value);
        }

        /// <summary>
        /// Each new room name is copied straight into the display text.
        /// </summary>
        public static readonly DependencyProperty RoomNameProperty =
            DependencyProperty.Register("RoomName", typeof(string), typeof(RoomItem),
                new FrameworkPropertyMetadata(((d, e) =>
                {
                    (d as RoomItem).txtRoomName.Text = e.NewValue.ToString();
                })));

        public string Scale
        {
            get => this.GetValue(ScaleProperty) as string;
            set => this.SetValue(ScaleProperty, value);
        }

        /// <summary>
        /// The label is the value, a space, then the shared member text, for example "20" followed
        /// by the resource string.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(string), typeof(RoomItem),
                new FrameworkPropertyMetadata(((d, e) =>
                {
                    (d as RoomItem).txtScale.Text = e.NewValue.ToString() + " " + mem;
                })));

        public string AvailabilityDate
        {
            get => this.GetValue(AvailabilityDateProperty) as string;
            set => this.SetValue(AvailabilityDateProperty, value);
        }

        /// <summary>
        /// The change callback is empty. The date text is built only by SetDate at load.
        /// </summary>
        public static readonly DependencyProperty AvailabilityDateProperty =
            DependencyProperty.Register("AvailabilityDate", typeof(string), typeof(RoomItem),
                new FrameworkPropertyMetadata(((d, e) =>
                {
                })));

        public string ExpiryDate
        {
            get => this.GetValue(ExpiryDateProperty) as string;
            set => this.SetValue(ExpiryDateProperty, value);
        }

        /// <summary>
        /// Also has an empty change callback, for the same reason as AvailabilityDate.
        /// </summary>
        public static readonly DependencyProperty ExpiryDateProperty =
            DependencyProperty.Register("ExpiryDate", typeof(string), typeof(RoomItem),
                new FrameworkPropertyMetadata(((d, e) =>
                {
                })));

        /// <summary>
        /// Inside the card, the border gets the grey brush and the divider line turns transparent.
        /// Leaving reverses this.
        /// </summary>
        private void BorderMain_MouseEnter(object sender, MouseEventArgs e)
        {
            rectLine.Fill = Brushes.Transparent;
            borderMain.BorderBrush = brush;
        }

        private void BorderMain_MouseLeave(object sender, MouseEventArgs e)
        {
            rectLine.Fill = brush;
            borderMain.BorderBrush = Brushes.Transparent;
        }

        /// <summary>
        /// Unlike the user-info editors, opening the editor does not move focus. Only a second
        /// click or Enter commits.
        /// </summary>
        private void ImgEditName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isEdit)
            {
                txtRoomName.Visibility = Visibility.Hidden;
                borderRoomName.Visibility = Visibility.Visible;
                txtEditRoomName.Text = txtRoomName.Text;
                isEdit = !isEdit;
            }
            else
            {
                ChangeRoomName();
            }
        }

        private void ChangeRoomName()
        {
            // The editor is hidden before validation or the request, so it stays hidden whatever
            // the result.
            borderRoomName.Visibility = Visibility.Hidden;
            var roomByte = Encoding.Unicode.GetBytes(txtEditRoomName.Text.Trim());
            // Uses the same 60-byte UTF-16 limit as the profile editors. Rejected text is replaced
            // by the shown name.
            if (roomByte.Length > 60)
            {
                InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                txtRoomName.Visibility = Visibility.Visible;
                txtEditRoomName.Text = txtRoomName.Text;
                isEdit = !isEdit;
            }
            else
                mrvm.RoomRenameAsync(this.Uid, txtEditRoomName.Text.Trim(), ok =>
                {
                    if (ok)
                    {
                        txtRoomName.Visibility = Visibility.Visible;
                        txtRoomName.Text = txtEditRoomName.Text;
                        isEdit = !isEdit;
                    }
                    else
                    {
                        txtRoomName.Visibility = Visibility.Visible;
                        txtEditRoomName.Text = txtRoomName.Text;
                        isEdit = !isEdit;
                    }
                });
        }

        /// <summary>
        /// Enter commits the room name while it is being edited.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && isEdit)
            {
                ChangeRoomName();
            }
        }
    }
}
