using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls.Login;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Finds a user by area code and mobile and adds them to the address book, under the name
    /// given or else their own. Added is raised with this window as sender; Detail is the new
    /// contact.
    /// </summary>
    public partial class AddContact : Window
    {
        private string codeValue = "86";

        public event EventHandler Added;

        public ContactDetail Detail { get; private set; }

        public AddContact()
        {
            InitializeComponent();
        }

        private void BtnSelectAreaCode_Click(object sender, RoutedEventArgs e)
        {
            areaCode.Visibility = areaCode.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void AreaCode_AreaCodeSelected(object sender, AreaCodeEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Code))
            {
                codeValue = e.Code;
                btnSelectAreaCode.Content = "+" + e.Code;
            }
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            string mobile = txtMobile.Text.Trim();
            string nickName = txtNickName.Text.Trim();
            if (!VerifyInfo.VerifyMobile(mobile, codeValue))
            {
                InfoBox.Show(this.TryFindResource("ResMobileError").ToString(), "", MessageBoxButton.OK);
                return;
            }
            if (Encoding.Unicode.GetBytes(nickName).Length > 60)
            {
                InfoBox.Show(this.TryFindResource("ResNameLength").ToString(), "", MessageBoxButton.OK);
                return;
            }
            var contacts = ContactsViewModel.Instance.ContactDetails;
            if (contacts != null && contacts.Any(c => c.Mobile == mobile && (c.AreaCode ?? "86") == codeValue))
            {
                InfoBox.Show(this.TryFindResource("ResContactExists").ToString(), "", MessageBoxButton.OK);
                return;
            }

            btnAdd.IsEnabled = false;
            new ContactCardViewModel().AddContactAsync(codeValue, mobile, nickName, (cd) =>
            {
                btnAdd.IsEnabled = true;
                if (cd != null)
                {
                    Detail = cd;
                    Added?.Invoke(this, null);
                    this.Close();
                }
            });
        }
    }
}
