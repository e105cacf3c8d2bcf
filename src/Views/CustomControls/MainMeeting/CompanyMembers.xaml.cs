/*
 * Shows the company's logo, name and member avatars from the shared CompanyInfoViewModel, and
 * gives the company administrator controls to edit the custom member list, replace the logo and
 * hand over the admin role. On load it chains asynchronous calls, each started from the previous
 * one's callback: company info, then group members, then customization members (only for the super
 * member), then member details. Admin status is kept both in the private IsAdmin field and in
 * GlobalData.IsAdmin, and the visibility of the transfer and logo controls follows it. Two
 * placeholder entries with IDs "add" and "delete" are put into CustomMembers so the avatar list
 * shows them as buttons, and avatar clicks branch on the avatar's Uid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Views.Windows;
using MeetingBar.Models.FileModels;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// Company members and company logo
    /// </summary>
    public partial class CompanyMembers : UserControl
    {
        private CompanyInfoViewModel civm;
        /// <summary>
        /// Set from the loaded company info and passed to the add and delete member calls, so it
        /// stays empty until GetCompanyInfoAsync has answered.
        /// </summary>
        private string companyID = string.Empty;
        /// <summary>
        /// Local copy of admin status. It is set from the group-member check on load and cleared
        /// after a transfer, and it gates AddDelete and the transfer dialog.
        /// </summary>
        private bool IsAdmin = false;
        /// <summary>
        /// Contructor
        /// </summary>
        public CompanyMembers()
        {
            InitializeComponent();
            // The setup runs on Loaded rather than here, so it happens once the control is in the
            // visual tree.
            this.Loaded += CompanyMembers_Loaded;
        }

        private void CompanyMembers_Loaded(object sender, RoutedEventArgs e)
        {
            civm = CompanyInfoViewModel.Instance;
            this.DataContext = civm;

            // The cached global flag hides admin controls right away. The member check below can
            // show them again.
            if (!GlobalData.IsAdmin)
            {
                Transfer.Visibility = Visibility.Hidden;
                gridLogo.Visibility = Visibility.Hidden;
                RemoveAddDelete();
            }

            //display logo
            civm.GetCompanyInfoAsync(GlobalData.UserDetailInfo.companyGroupId, ci =>
            {
                if (ci != null && !string.IsNullOrEmpty(ci.LogoImage))
                {
                    imgLogo.Source = FileCache.ImageCache(ci.LogoImage, FileCache.ImageType.Logo);
                }
                companyID = ci.ID;
                txtCompanyName.Text = ci.CompanyName;

                civm.GetCompanyGroupMemberAsync(ci.ID, ok =>
                {
                    if (ok)
                    {
                        // The current user counts as admin when their group entry has isSuper
                        // equal to "1".
                        if (civm.CompanyGroupInfos.FirstOrDefault(c => c.memberId.Equals(GlobalData.UserDetailInfo.id)).isSuper == "1") //isadmin
                        {
                            IsAdmin = true;
                            GlobalData.IsAdmin = true;
                            Transfer.Visibility = Visibility.Visible;
                            gridLogo.Visibility = Visibility.Visible;

                            civm.GetCustomizationMemberAsync(okl =>
                            {
                                if (okl)
                                {
                                    // Skips the two placeholder entries and takes the first real
                                    // member flagged as creator.
                                    var cur = civm.CustomMembers?.FirstOrDefault(m => m.ID != "add" && m.ID != "delete" && m.IsCreator.Equals("1"));
                                    if (cur?.ID == GlobalData.UserDetailInfo.id) //current admin
                                    {
                                        // The "+" and "-" placeholders are added only when that
                                        // creator is the current user.
                                        AddDelete();
                                        if (String.IsNullOrEmpty(GlobalData.UserDetailInfo.companyGroupId))
                                        {
                                            GlobalData.UserDetailInfo.companyGroupId = cur.CompanyGroupID;
                                        }
                                    }
                                }
                            }, null);
                        }
                        else
                        {
                            IsAdmin = false;
                            Transfer.Visibility = Visibility.Hidden;
                            gridLogo.Visibility = Visibility.Hidden;

                            RemoveAddDelete();
                        }

                        // All member IDs, along with the ID of the first member whose isSuper is
                        // "1", are sent to fetch member details.
                        var memberIds = civm.CompanyGroupInfos?.Select(c => c.memberId).ToList();
                        var adminID = civm.CompanyGroupInfos?.FirstOrDefault(c => c.isSuper.Equals("1")).memberId;
                        civm.GetMemberDetailsAsync(memberIds, adminID, okay =>
                        {
                            // The placeholders are added again after the details load, for any
                            // admin. AddDelete skips entries that already exist, so the two calls
                            // don't create duplicates.
                            if (IsAdmin)
                            {
                                AddDelete();
                            }
                        });
                    }
                });
            });
        }

        /// <summary>
        /// add + and - to Custom members
        /// </summary>
        public void AddDelete()
        {
            if (civm != null && civm.CustomMembers != null)
            {
                // If no "add" entry exists, FirstOrDefault returns null and Contains(null) is
                // false, so the entry gets inserted.
                if (!civm.CustomMembers.Contains(civm.CustomMembers.FirstOrDefault(m => m.ID.Equals("add"))))
                {
                    ContactDetail add = new ContactDetail() { ID = "add" };
                    civm.CustomMembers.Insert(0, add);
                }

                if (!civm.CustomMembers.Contains(civm.CustomMembers.FirstOrDefault(m => m.ID.Equals("delete"))))
                {
                    ContactDetail delete = new ContactDetail() { ID = "delete" };
                    civm.CustomMembers.Insert(1, delete);
                }
            }
        }

        //to match label mouse wheel scroll
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as System.Windows.Controls.ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        /// <summary>
        /// Each avatar's Uid holds a member ID or one of the placeholder IDs "add" or "delete". It
        /// decides whether the click opens the add dialog, the remove dialog or a name card.
        /// </summary>
        private void AttendeeAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var curAvatar = sender as AttendeeAvatar;
            if(!string.IsNullOrEmpty(curAvatar.Uid))
            {
                if(curAvatar.Uid == "add")
                {
                    // The dialog gets a snapshot copy of CustomMembers. The live collection is
                    // replaced only after the server call succeeds.
                    SelectableAddMembers sam = new SelectableAddMembers(true, civm.CustomMembers.ToList(), 200, true, true);
                    sam.Owner = Window.GetWindow(this);
                    sam.ReturnMembers += (s, arg) =>
                    {
                        if (arg.AddMembers.Count > 0)
                        {
                            civm.AddCustomizationMembersAsync(companyID, arg.AddMembers, ok =>
                            {
                                if (!ok) return;
                                // On success the list becomes the dialog's full returned member
                                // list, not just the added members.
                                civm.CustomMembers = arg.Members;
                                ShowFloatingInfo(this.FindResource("ResMembersAdded").ToString() + "!");
                            });
                        }
                    };
                    sam.ShowDialog();
                }
                else if(curAvatar.Uid == "delete")
                {
                    // As with adding, the dialog works on a copy, and the remaining attendees
                    // replace CustomMembers only after a successful delete call.
                    MembersManagement del = new MembersManagement(true, MemberType.Member, civm.CustomMembers.ToList(), CommandType.Delete, false, false);
                    del.Owner = Window.GetWindow(this);
                    del.GroupName = this.TryFindResource("ResSeletMembersToRemove").ToString();
                    del.ReturnAttendees += (s, arg) =>
                    {
                        if (arg.DeleteMembers != null && arg.DeleteMembers.Count > 0)
                        {
                            civm.DeleteCustomizationMembersAsync(companyID, arg.DeleteMembers, ok =>
                            {
                                if (!ok) return;
                                civm.CustomMembers = new ObservableCollection<ContactDetail>(arg.Attendees);
                                ShowFloatingInfo(this.TryFindResource("ResMembersRemoved").ToString() + "!");
                            });
                        }
                    };
                    del.ShowDialog();
                }
                else
                {
                    // Any other Uid is treated as a member ID and looked up in CustomMembers for
                    // the name card.
                    NameCardView nv = new NameCardView(civm.CustomMembers.FirstOrDefault(c => c.ID.Equals(curAvatar.Uid)));
                    nv.Owner = Window.GetWindow(this);
                    nv.ShowDialog();
                }
            }
        }

        private void ShowFloatingInfo(String info)
        {
            FloatingInfo fi = new FloatingInfo(info);
            fi.Show();
        }

        /// <summary>
        /// Accepts one .jpg, .jpeg or .png file. The preview, LogoFile and SetLogo are updated only
        /// in the upload callback, using the uploaded file's path.
        /// </summary>
        private void SelectLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = this.TryFindResource("ResImage").ToString() + "|*.jpg;*.jpeg;*.png",
                Multiselect = false // not allow multiselect
            };

            if (openFileDialog.ShowDialog() == true)
            {
                UploadDownload.UploadFileAsync(openFileDialog.FileName, ModeType.logo, file =>
                {
                    imgLogo.Source = FileCache.ImageCache(file.FilePath, FileCache.ImageType.MeetingContents);
                    civm.LogoFile = file.FilePath;
                    civm.SetLogo(file.FilePath);
                });
            }
        }

        private void Transfer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsAdmin)
            {
                var ta = new TransferAuthorization();
                // After a successful hand-over this user loses admin status. The controls are
                // hidden, the placeholders removed, and the custom member list reloaded with no
                // callbacks.
                ta.Transferred += (u1, u2) =>
                    {
                        Transfer.Visibility = Visibility.Hidden;
                        RemoveAddDelete();
                        IsAdmin = false;
                        GlobalData.IsAdmin = false;
                        gridLogo.Visibility = Visibility.Hidden;
                        civm.GetCustomizationMemberAsync(null, null);
                    };
                ta.Owner = Window.GetWindow(this);
                ta.ShowDialog();
            }
            else
            {
                InfoBox.Show(this.TryFindResource("ResNotCompanyAdministrator").ToString(), "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Public entry point that clears admin status the same way the Transferred handler does,
        /// without hiding the logo grid or reloading members.
        /// </summary>
        public void AdminTransferred()
        {
            Transfer.Visibility = Visibility.Hidden;
            RemoveAddDelete();
            IsAdmin = false;
            GlobalData.IsAdmin = false;
        }

        /// <summary>
        /// Removes the "add" and "delete" placeholders if present. Any exception during the removal
        /// is swallowed, so a missing collection leaves the list unchanged.
        /// </summary>
        public void RemoveAddDelete()
        {
            if (civm != null && civm.MemberDetails != null)
            {
                try
                {
                    var add = civm.CustomMembers.FirstOrDefault(m => m.ID.Equals("add"));
                    var del = civm.CustomMembers.FirstOrDefault(m => m.ID.Equals("delete"));
                    if (civm.CustomMembers.Contains(add))
                        civm.CustomMembers.Remove(add);
                    if (civm.CustomMembers.Contains(del))
                        civm.CustomMembers.Remove(del);
                }
                catch { }
            }
        }
    }
}
