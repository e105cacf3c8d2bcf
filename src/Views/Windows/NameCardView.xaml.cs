/*
 * Shows a contact's name card with name, title, company and avatar, falling back to the last
 * character of the name when there is no avatar. On load the fields are filled at once from the
 * passed contact while fuller details are requested by ID. When the reply arrives, its position,
 * company and avatar are copied into the contact and the title, company and avatar are refreshed.
 * Clicking the avatar opens it in a modal AvatarView owned by this window.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using System;
using System.Windows;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// NameCardView.xaml 的交互逻辑
    /// </summary>
    public partial class NameCardView : Window
    {
        /// <summary>
        /// The fetch callback overwrites this contact's Position, CompanyGroupID, HeadImg and
        /// CompanyName.
        /// </summary>
        private ContactDetail contact;

        public NameCardView(ContactDetail cd)
        {
            InitializeComponent();
            this.contact = cd;
            this.Loaded += NameCardView_Loaded;
        }

        private void NameCardView_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState();
            ws.Window = this;
            ws.IsExit = false;
            ws.CanResize = false;
            this.gridState.Children.Add(ws);

            if (this.contact != null)
            {
                ContactsViewModel.Instance.GetContactDetailByIDAsync(this.contact.ID, (cd) =>
                {
                    contact.Position = cd.Position;
                    contact.CompanyGroupID = cd.CompanyGroupID;
                    contact.HeadImg = cd.HeadImg;
                    contact.CompanyName = cd.CompanyName;
                    this.txtTitle.Text = contact.Position;
                    this.txtCompany.Text = contact.CompanyName;
                    // A fetched avatar hides the name-character badge; with no avatar, the badge
                    // state set below is kept.
                    if (!string.IsNullOrEmpty(contact.HeadImg))
                    {
                        imgAvatar.Source = FileCache.ImageCache(contact.HeadImg, FileCache.ImageType.Avatars);
                        this.borderAlias.Visibility = Visibility.Collapsed;
                    }
                });

                // These fields are filled from contact right after the request is issued, and
                // title, company and avatar again when the fetched details arrive.
                this.txtName.Text = contact.NickName;
                this.txtTitle.Text = contact.Position;
                this.txtCompany.Text = contact.CompanyName;
                if (!string.IsNullOrEmpty(contact.HeadImg))
                {
                    imgAvatar.Source = FileCache.ImageCache(contact.HeadImg, FileCache.ImageType.Avatars);
                }
                else
                {
                    this.borderAlias.Visibility = Visibility.Visible;
                    string name = this.txtName.Text.Trim();
                    //头像昵称最后一个字
                    if (!string.IsNullOrEmpty(name))
                    {
                        // The name is trimmed first, so trailing spaces are ignored; for example a
                        // three-character name shows its third character.
                        this.txtAlias.Text = name.Substring(name.Length - 1, 1);
                    }
                }
            }
        }

        private void ImgAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the contact's current HeadImg, which may already have been replaced by the
            // fetched value.
            AvatarView av = new AvatarView(contact.HeadImg);
            av.Owner = Window.GetWindow(this);
            av.ShowDialog();
        }
    }

}
