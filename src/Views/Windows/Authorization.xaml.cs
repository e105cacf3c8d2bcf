/*
 * Shows the current company's name and member list, lets a company administrator add or remove
 * members or hand over administration, and lets other members quit the company. On load it chains
 * three asynchronous calls on the shared CompanyInfoViewModel singleton: company info, then group
 * members, then member details. Each call starts inside the previous callback, so the company ID
 * and member IDs are already known when it runs. Administrator status comes from the isSuper flag
 * "1" on the current user's group entry. For administrators, two placeholder entries with IDs
 * "add" and "delete" are placed at the front of MemberDetails, and avatar clicks branch on those
 * IDs; a completed transfer hides Transfer and removes the placeholders again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Universals;
using MeetingBar.Views.CustomControls;
using MeetingBar.Models.MeetingModels;
using MeetingBar.Views.CustomControls.MainMeeting;

namespace MeetingBar.Views.Windows
{
    /// <summary>
    /// Authorization.xaml 的交互逻辑
    /// </summary>
    public partial class Authorization : Window
    {
        /// <summary>
        /// Shared view model, assigned on load and also used as the window's DataContext.
        /// </summary>
        private CompanyInfoViewModel civm;
        /// <summary>
        /// Set in the company-info callback; its ID is sent with the add and delete member
        /// requests.
        /// </summary>
        private CompanyInfo company = null;
        /// <summary>
        /// Set after the member load and again on each Quit click. It chooses between the transfer
        /// and quit paths and decides whether the add/delete placeholders are inserted.
        /// </summary>
        private bool IsAdmin = false;
        public Authorization()
        {
            InitializeComponent();
            this.Loaded += Authorization_Loaded;
        }

        private void Authorization_Loaded(object sender, RoutedEventArgs e)
        {
            WinState ws = new WinState
            {
                Window = this,
                IsExit = false,
                CanResize = false
            };
            gridState.Children.Add(ws);
            civm = CompanyInfoViewModel.Instance;
            DataContext = civm;
            civm.GetCompanyInfoAsync("", (ci) =>
            {
                txtCompanyName.Text = ci.CompanyName;
                company = ci;
                civm.GetCompanyGroupMemberAsync(ci.ID, (ok) =>
                {
                    // A failed or empty member load leaves the list and the Transfer arrow as they
                    // are.
                    if (!ok) return;
                    // The current user is matched by memberId against
                    // GlobalData.UserDetailInfo.id. If no entry matches, the null-conditional
                    // yields null, which is not "1", so the user is treated as a non-administrator
                    // and Transfer is collapsed.
                    if (civm.CompanyGroupInfos.FirstOrDefault(c => c.memberId.Equals(GlobalData.UserDetailInfo.id))?.isSuper == "1")
                    {
                        IsAdmin = true;
                        Transfer.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        IsAdmin = false;
                        Transfer.Visibility = Visibility.Collapsed;
                    }
                    // All member IDs are loaded together, with the super member's ID passed
                    // separately.
                    var members = civm.CompanyGroupInfos.Select(c => c.memberId).ToList();
                    var superMemberId = civm.CompanyGroupInfos.FirstOrDefault(c => c.isSuper.Equals("1")).memberId;
                    civm.GetMemberDetailsAsync(members, superMemberId, (okay) =>
                    {
                        // The placeholders are inserted only after the details have loaded, so
                        // they go into the loaded MemberDetails collection.
                        if (IsAdmin) 
                        {
                            AddDelete();
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Inserts a ContactDetail with ID "add" at index 0 and one with ID "delete" at index 1.
        /// AttendeeAvatar_MouseLeftButtonDown treats these IDs as commands, not as members. It does
        /// nothing while civm or MemberDetails is null.
        /// </summary>
        public void AddDelete()
        {
            ContactDetail cd = new ContactDetail
            {
                ID = "add"
            };
            ContactDetail cd1 = new ContactDetail
            {
                ID = "delete"
            };
            if (civm != null && civm.MemberDetails != null) 
            {
                civm.MemberDetails.Insert(0, cd);
                civm.MemberDetails.Insert(1, cd1);
            }
        }

        /// <summary>
        /// Removes the first entry with ID "add" and the first with ID "delete", where present. Any
        /// exception during lookup or removal is swallowed and leaves the list as it was.
        /// </summary>
        public void RemoveAddDelete() 
        {
            if (civm != null && civm.MemberDetails != null)
            {
                try
                {
                    var c1 = civm.MemberDetails.FirstOrDefault(m => m.ID.Equals("add"));
                    var c2 = civm.MemberDetails.FirstOrDefault(m => m.ID.Equals("delete"));
                    if (civm.MemberDetails.Contains(c1))
                    {
                        civm.MemberDetails.Remove(c1);
                    }
                    if (civm.MemberDetails.Contains(c2))
                    {
                        civm.MemberDetails.Remove(c2);
                    }
                }
                catch { }
            }
        }

        private void BtnQuit_Click(object sender, RoutedEventArgs e) 
        {
            // Administrator status is checked again at click time; if CompanyGroupInfos is null,
            // the user counts as a non-administrator.
            if (civm.CompanyGroupInfos?.FirstOrDefault(c => c.memberId.Equals(GlobalData.UserDetailInfo.id))?.isSuper == "1")
            {
                IsAdmin = true;
            }
            else
            {
                IsAdmin = false;
            }
            if (IsAdmin) 
            {
                // After the user confirms, the prompt closes and TransferAuthorization opens. Once
                // the transfer completes, this user no longer administers the company, so Transfer
                // is hidden and the placeholders are removed.
                TransferInfo ti = new TransferInfo(InfoType.Transfer, "");
                ti.Transfer += (n1, n2) =>
                {
                    ti.Close();
                    TransferAuthorization ta = new TransferAuthorization();
                    ta.Transferred += (u1, u2) =>
                    {
                        Transfer.Visibility = Visibility.Collapsed;
                        RemoveAddDelete();
                    };
                    ta.Owner = Window.GetWindow(this);
                    ta.ShowDialog();
                };
                ti.Owner = Window.GetWindow(this);
                ti.ShowDialog();
            }
            else
            {
                TransferInfo ti = new TransferInfo(InfoType.Quit, "");
                ti.Quit += (n1, n2) =>
                {
                    // Only a successful server quit clears the local company state and logo and
                    // then closes both the prompt and this window. On failure the prompt stays
                    // open.
                    civm.QuitCompanyGroupAsync((quit) =>
                    {
                        if (quit)
                        {
                            civm.QuitCompany("auth");
                            civm.SetLogo("");
                            ti.Close();
                            Close();
                        }
                    });
                };
                ti.Owner = Window.GetWindow(this);
                ti.ShowDialog();
            }
        }

        /// <summary>
        /// Re-raises the wheel as a bubbling MouseWheel from the ListView itself, so the outer
        /// svMembers ScrollViewer can scroll the page.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = ListView.MouseWheelEvent,
                Source = sender
            });
        }

        private void AttendeeAvatar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AttendeeAvatar aa = sender as AttendeeAvatar;
            // The avatar's Uid holds the entry's ID, and an empty Uid is ignored.
            if (!string.IsNullOrEmpty(aa.Uid))
            {
                if (aa.Uid == "add")
                {
                    // CustomMembers is created on first use so the selection dialog always gets a
                    // list.
                    if (civm.CustomMembers == null) civm.CustomMembers = new ObservableCollection<ContactDetail>();
                    // The dialog gets list copies (ToList) of the custom members and the current
                    // member details.
                    SelectableAuthMembers am = new SelectableAuthMembers(civm.CustomMembers.ToList(), civm.MemberDetails.ToList())
                    {
                        Owner = Window.GetWindow(this)
                    };
                    am.SelectedMembers += (o, arg) =>
                    {
                        // AddMembers is what is sent to the server. Members holds the
                        // ContactDetail entries that are appended locally, and only after the
                        // server accepts the request.
                        if (arg.AddMembers != null && arg.AddMembers.Count > 0)
                        {
                            civm.AddCompanyMembersAsync(company.ID, arg.AddMembers, (ok) =>
                            {
                                if (!ok) return;
                                // The entries are appended locally once the server accepts them,
                                // instead of reloading the member list.
                                if (arg.Members.Count > 0)
                                {
                                    foreach (ContactDetail m in arg.Members)
                                    {
                                        civm.MemberDetails.Add(m);
                                    }
                                }
                                ShowFloatingInfo(TryFindResource("ResMembersAdded").ToString());
                            });
                        }
                    };
                    am.ShowDialog();
                }
                else if (aa.Uid == "delete")
                {
                    // The removal dialog works on a copy of the current MemberDetails.
                    MembersManagement mm = new MembersManagement(true, MemberType.Member, civm.MemberDetails.ToList(), CommandType.Delete, false, false)
                    {
                        GroupName = TryFindResource("ResSeletMembersToRemove").ToString()
                    };
                    mm.ReturnAttendees += (s, arg) =>
                    {
                        if (arg.DeleteMembers != null && arg.DeleteMembers.Count > 0)
                        {
                            civm.DeleteCompanyMembersAsync(company.ID, arg.DeleteMembers, (ok) =>
                            {
                                if (!ok) return;
                                // On success, MemberDetails is replaced as a whole by a new
                                // collection built from the dialog's remaining Attendees, not by
                                // removing entries one at a time.
                                civm.MemberDetails = new ObservableCollection<ContactDetail>(arg.Attendees);
                                ShowFloatingInfo(TryFindResource("ResMembersRemoved").ToString());
                            });
                        }
                    };
                    mm.ShowDialog();
                }
                else
                {
                    // Any other Uid is a member ID, and the matching detail opens as a modal name
                    // card.
                    NameCardView ncv = new NameCardView(civm.MemberDetails.FirstOrDefault(c => c.ID.Equals(aa.Uid)))
                    {
                        Owner = Window.GetWindow(this)
                    };
                    ncv.ShowDialog();
                }
            }
        }

        private void ShowFloatingInfo(string info)
        {
            // Show is non-modal, so the notice does not block this window.
            FloatingInfo fti = new FloatingInfo(info);
            fti.Show();
        }

        private void Transfer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This uses the IsAdmin value stored during loading, whereas BtnQuit_Click checks it
            // again on each click.
            if (IsAdmin)
            {
                TransferAuthorization ta = new TransferAuthorization();
                ta.Transferred += (u1, u2) =>
                {
                    Transfer.Visibility = Visibility.Collapsed;
                    RemoveAddDelete();
                };
                ta.Owner = Window.GetWindow(this);
                ta.ShowDialog();
            }
            else
            {
                InfoBox.Show(TryFindResource("ResNotCompanyAdministrator").ToString(), "", MessageBoxButton.OK);
            }
        }
    }
}
