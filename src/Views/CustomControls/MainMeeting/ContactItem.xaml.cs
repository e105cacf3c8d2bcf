using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// A row of the contact, group and company lists. Uid is the contact's or group's ID. The
    /// marked row ("1" in IsChecked, or SelectedBrush) is highlighted and shows its actions:
    /// delete (DeleteGroup or DeleteContact, whichever the host handles) and, for contacts,
    /// complaint. Every event is raised with the item as sender.
    /// </summary>
    public partial class ContactItem : UserControl
    {
        public static readonly DependencyProperty ContactNameProperty = DependencyProperty.Register(
                    "ContactName", typeof(string), typeof(ContactItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                            (d as ContactItem).txtContactName.Text = e.NewValue as string;
                        })));
        public static readonly DependencyProperty MobileProperty = DependencyProperty.Register(
                    "Mobile", typeof(string), typeof(ContactItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(
                        (d, e) => {
                            (d as ContactItem).txtMobile.Text = e.NewValue as string;
                        })));
        /// <summary>
        /// Binds two-way, so the host's local sets reach the bound model instead of replacing
        /// the binding.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
                    "IsChecked", typeof(string), typeof(ContactItem), new FrameworkPropertyMetadata(null,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(
                        (d, e) => {
                            var ci = d as ContactItem;
                            if ("1".Equals(e.NewValue))
                                ci.SelectedBrush();
                            else
                                ci.UnselectedBrush();
                        })));

        public ContactItem()
        {
            InitializeComponent();
            this.Loaded += (s, e) => { if ("1".Equals(IsChecked)) SelectedBrush(); };
        }

        public event EventHandler Selected;
        public event EventHandler DeleteGroup;
        public event EventHandler DeleteContact;
        public event EventHandler ComplaintContact;

        public string ContactName
        {
            get { return this.GetValue(ContactNameProperty) as string; }
            set { this.SetValue(ContactNameProperty, value); }
        }
        public string Mobile
        {
            get { return this.GetValue(MobileProperty) as string; }
            set { this.SetValue(MobileProperty, value); }
        }
        public string IsChecked
        {
            get { return this.GetValue(IsCheckedProperty) as string; }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        public void SelectedBrush()
        {
            borderMain.Background = new BrushConverter().ConvertFromString("#FFE6F0FB") as Brush;
            btnComplaint.Visibility = ComplaintContact != null ? Visibility.Visible : Visibility.Collapsed;
            spActions.Visibility = Visibility.Visible;
        }

        public void UnselectedBrush()
        {
            borderMain.Background = Brushes.Transparent;
            spActions.Visibility = Visibility.Collapsed;
        }

        private void BorderMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Selected?.Invoke(this, null);
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteGroup != null)
                DeleteGroup(this, null);
            else
                DeleteContact?.Invoke(this, null);
        }

        private void BtnComplaint_Click(object sender, RoutedEventArgs e)
        {
            ComplaintContact?.Invoke(this, null);
        }
    }
}
