using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// The card of the contact selected in the contacts tab. DataContext is a
    /// ContactCardViewModel; the host renames and deletes through the events.
    /// </summary>
    public partial class NameCard : UserControl
    {
        public class EditNameArgs : EventArgs
        {
            public string NewName { get; set; }
        }

        public event EventHandler<EditNameArgs> EditName;
        public event EventHandler DeleteContact;
        private bool isEdit = false;

        public NameCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the contact's avatar, or the last character of the name when there is none.
        /// </summary>
        public void SetAvatar(ContactDetail cd)
        {
            if (!string.IsNullOrEmpty(cd.HeadImg))
            {
                imgAvatar.Source = FileCache.ImageCache(cd.HeadImg, FileCache.ImageType.Avatars);
                borderAlias.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgAvatar.Source = null;
                borderAlias.Visibility = Visibility.Visible;
                txtAlias.Text = string.IsNullOrEmpty(cd.NickName) ? string.Empty : cd.NickName.Substring(cd.NickName.Length - 1, 1);
            }
        }

        private void BtnEditName_Click(object sender, RoutedEventArgs e)
        {
            if (!isEdit)
            {
                isEdit = true;
                txtEditName.Text = txtName.Text;
                txtName.Visibility = Visibility.Collapsed;
                borderEditName.Visibility = Visibility.Visible;
                txtEditName.Focus();
            }
            else
            {
                ChangeName();
            }
        }

        /// <summary>
        /// Leaving the editor drops the edit: a click on another contact moves the focus before the
        /// card shows that contact, so only Enter and Rename commit.
        /// </summary>
        private void TxtEditName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            isEdit = false;
            borderEditName.Visibility = Visibility.Collapsed;
            txtName.Visibility = Visibility.Visible;
        }

        private void TxtEditName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ChangeName();
            }
        }

        /// <summary>
        /// Closes the editor and raises EditName for a changed name of 1 to 30 characters (60
        /// UTF-16 bytes); the name shown changes when the host stores it.
        /// </summary>
        private void ChangeName()
        {
            if (!isEdit)
            {
                return;
            }
            isEdit = false;
            borderEditName.Visibility = Visibility.Collapsed;
            txtName.Visibility = Visibility.Visible;

            string name = txtEditName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                InfoBox.Show(this.TryFindResource("ResNameEmpty").ToString(), "", MessageBoxButton.OK);
            }
            else if (Encoding.Unicode.GetBytes(name).Length > 60)
            {
                InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
            }
            else if (name != txtName.Text)
            {
                EditName?.Invoke(this, new EditNameArgs() { NewName = name });
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteContact?.Invoke(this, null);
        }
    }
}
