/*
 * Shows the user's meeting list beside a detail pane and keeps the two in step. On load it binds
 * to the shared AllMeetingViewModel, fetches the meetings, puts the first one into
 * DetailContainer, starts a one-second clipboard poll for invitation text, and subscribes to
 * socket refresh pushes and list changes. Unload stops the poll and removes those subscriptions.
 * Clicking, refreshing, creating and deleting all lead back to ShowMeetingHint, SetSelect or
 * SetMeetingView. Those methods replace the MeetingDetail in DetailContainer and use
 * ItemSelectStyle to move the single checked marker, so the host must assign DetailContainer
 * before the control loads.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// AllMeeting.xaml 的交互逻辑
    /// </summary>
    public partial class AllMeeting : UserControl
    {
        /// <summary>
        /// Shared view model taken from AllMeetingViewModel.Instance on load; it is null until
        /// then, which RefreshMeetings and the unload handler check for.
        /// </summary>
        AllMeetingViewModel amvm;
        /// <summary>
        /// Clipboard poll timer; each MonitorClipboardTimer call replaces it, and the unload
        /// handler stops whichever instance is stored here.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// The item currently marked checked, kept so ItemSelectStyle can uncheck it before marking
        /// another.
        /// </summary>
        MeetingDetailInfo detailInfo;
        /// <summary>
        /// 是否有会议
        /// </summary>
        public bool HaveMeeting = false;
        public AllMeeting()
        {
            InitializeComponent();
            // Setup and teardown hang on Loaded and Unloaded rather than on the constructor, so a
            // control that is removed and added again unsubscribes and subscribes again each time.
            this.Loaded += AllMeeting_Loaded;
            this.Unloaded += AllMeeting_Unloaded;
        }
        /// <summary>
        /// Stops the clipboard polling and leaves the push and list events. Loaded creates a fresh
        /// timer in the fetch callback and subscribes again.
        /// </summary>
        private void AllMeeting_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            SocketIO.RefreshMeetings -= SocketIO_RefreshMeetings;
            if (amvm != null)
            {
                amvm.MeetingDetailInfos.CollectionChanged -= MeetingDetailInfos_CollectionChanged;
            }
        }

        /// <summary>
        /// Panel that hosts the MeetingDetail of the selected meeting; it is set from outside and
        /// used without a null check.
        /// </summary>
        public Grid DetailContainer
        {
            get;
            set;
        }

        private void AllMeeting_Loaded(object sender, RoutedEventArgs e)
        {
            amvm = AllMeetingViewModel.Instance;

            //设置DataContext
            this.DataContext = amvm;

            // The callback receives whether any meetings exist. ShowMeetingHint already selects
            // the first item when the list is non-empty, and SetSelect repeats that selection. The
            // clipboard poll starts only after this first fetch completes.
            amvm.GetAllMeetingInfoAsync((has) =>
            {
                HaveMeeting = has;
                ShowMeetingHint(has);

                SetSelect();
                MonitorClipboardTimer();

                // Removing before adding leaves exactly one subscription when Loaded fires again
                // for the same instance.
                amvm.MeetingDetailInfos.CollectionChanged -= MeetingDetailInfos_CollectionChanged;
                amvm.MeetingDetailInfos.CollectionChanged += MeetingDetailInfos_CollectionChanged;
            },false);
            //需要读取剪贴板名片
            if (GlobalData.IsAcceptingInvitation)
            {
                // Reads a meeting id from the command line and opens its invitation when the app
                // was started to accept one.
                InvitationShow();
            }
            // The same remove-then-add pattern keeps repeated loads from stacking handlers on the
            // SocketIO event.
            SocketIO.RefreshMeetings -= SocketIO_RefreshMeetings;
            SocketIO.RefreshMeetings += SocketIO_RefreshMeetings;

            SetCreateBtnWidth();
        }

        private void MeetingDetailInfos_CollectionChanged(object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs arg)
        {
            // Any add, remove or reset re-evaluates the empty hint, which also reselects the first
            // meeting when the list is non-empty.
            ShowMeetingHint(amvm.MeetingDetailInfos.Count > 0);
        }

        private void SocketIO_RefreshMeetings(object n1, EventArgs n2)
        {
            //刷新会议UI
            this.Dispatcher.Invoke(() =>
            {
                RefreshMeetings();
            });
        }

        /// <summary>
        /// 监听剪贴板
        /// </summary>
        public void MonitorClipboardTimer()
        {
            // Each call builds a new timer and stores it in the field that the unload handler
            // stops.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);

            // Captured by the tick handler, so it lives across ticks and lets a newly opened
            // invitation close the one opened before it.
            MeetingInvitation meetingInvitation = null;
            timer.Tick += (s, e) =>
            {
                try
                {
                    System.Windows.IDataObject data = System.Windows.Clipboard.GetDataObject();
                    if (data.GetDataPresent(System.Windows.DataFormats.Text))
                    {
                        string receivedData = Convert.ToString(data.GetData(System.Windows.DataFormats.Text));
                        if (receivedData != null)
                        {
                            // Invitation text is recognised by the ':##' marker, and the id is
                            // what lies between the first '##' and the last '##'. For
                            // 'Join:##m42##' the first cut gives 'm42##' and the second gives
                            // 'm42'. Text with only one '##' makes the second Substring throw, and
                            // the outer catch absorbs it, so nothing happens on that tick.
                            if (!string.IsNullOrEmpty(receivedData) && receivedData.IndexOf(":##") != -1)
                            {
                                string id = receivedData.Substring(receivedData.IndexOf("##") + 2);
                                id = id.Substring(0, id.LastIndexOf("##"));
                                if (!string.IsNullOrEmpty(id))
                                {
                                    // Meetings already in the list are ignored, so copying the
                                    // text of a listed meeting opens no dialog and leaves the
                                    // clipboard untouched.
                                    var listedMeeting = amvm.MeetingDetailInfos.FirstOrDefault(m => m.ID.Equals(id));
                                    if (listedMeeting == null)
                                    {
                                        amvm.GetInvitationDetailAsync(id, ok =>
                                        {
                                            try
                                            {
                                                //是否可以加入该会议
                                                if (amvm.InvitationDetail.IsOpen == "0")   //不是公开会议且不属于与会人需要去参加
                                                {
                                                    // The current user's id is matched against the
                                                    // MemberID of each participant. With no match, a
                                                    // floating notice appears and no dialog opens.
                                                    if (amvm.InvitationDetail.Participants.FindAll(p => p.MemberID.Equals(GlobalData.UserDetailInfo.id)).Count == 0)
                                                    {
                                                        FloatingInfo fi = new FloatingInfo(this.FindResource("ResNotParticipant").ToString());
                                                        fi.Show();
                                                        return;
                                                    }
                                                }
                                                // Closing a dialog left from an earlier request
                                                // before opening a new one keeps at most one
                                                // invitation window open for this timer.
                                                if (meetingInvitation != null)
                                                {
                                                    meetingInvitation.Close();
                                                    meetingInvitation = null;
                                                }
                                                if (meetingInvitation == null)
                                                {
                                                    meetingInvitation = new MeetingInvitation(amvm);
                                                    meetingInvitation.Owner = Window.GetWindow(this);
                                                    // ShowDialog blocks this callback until the user
                                                    // closes the invitation; Owner ties the dialog to
                                                    // the window that holds this control.
                                                    meetingInvitation.ShowDialog();

                                                }

                                            }
                                            catch
                                            {

                                            }
                                        });

                                        // Clearing the flag and the clipboard as soon as the
                                        // request is issued stops the next tick from reading the
                                        // same text and asking again.
                                        GlobalData.IsAcceptingInvitation = false;
                                        System.Windows.Clipboard.Clear();
                                    }

                                }

                            }
                        }

                    }
                }
                catch
                {

                }


            };
            timer.Start();

        }

        /// <summary>
        /// Selects the first meeting: marks it checked, replaces the detail pane with a
        /// MeetingDetail for its id and scrolls the list back to the top. Does nothing for a null
        /// or empty list.
        /// </summary>
        public void SetSelect()
        {
            if (amvm.MeetingDetailInfos != null)
            {
                if (amvm.MeetingDetailInfos.Count > 0)
                {
                    var mdi = amvm.MeetingDetailInfos[0];
                    ItemSelectStyle(mdi);
                    DetailContainer.Children.Clear();
                    MeetingDetail md = new MeetingDetail(mdi.ID);
                    DetailContainer.Children.Add(md);
                    sv.ScrollToHome();
                }
            }
        }

        /// <summary>
        /// 获取会议详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="act"></param>
        private void GetMeetingDetail(string id, Action<bool> act)
        {
            amvm.GetMeetingDetail(id, act);
        }

        /// <summary>
        /// 获取到邀请详情
        /// </summary>
        private void InvitationShow()
        {
            // The invitation id comes from the first command-line argument after the program path.
            string[] cmdArgs = System.Environment.GetCommandLineArgs();
            if (cmdArgs.Length > 1)
            {
                string id = string.Empty;
                string invite = cmdArgs[1];
                try
                {
                    id = invite.Substring(invite.IndexOf('/')).Replace('/', ' ').Trim();
                }
                catch
                {

                }

                if (!string.IsNullOrEmpty(id))
                {
                    amvm.GetInvitationDetailAsync(id, ok =>
                    {
                        MeetingInvitation meetingInvitation = new MeetingInvitation(amvm);
                        meetingInvitation.Owner = Window.GetWindow(this);
                        meetingInvitation.ShowDialog();

                    });

                    // The flag is cleared once the request is issued, so a later load does not
                    // read the command line again.
                    GlobalData.IsAcceptingInvitation = false;
                }


            }


        }

        /// <summary>
        /// 滚轮滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ((ListView)sender).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = ListView.MouseWheelEvent,
                Source = sender
            });
        }

        /// <summary>
        /// 选中样式
        /// </summary>
        /// <param name="mdi"></param>
        private void ItemSelectStyle(MeetingDetailInfo mdi)
        {
            // Keeps a single checked item: the previously checked one goes back to '0' before the
            // new one gets '1'. Checking the same item twice leaves it checked.
            if (detailInfo != null)
            {
                detailInfo.IsChecked = "0";
            }
            mdi.IsChecked = "1";
            detailInfo = mdi;
        }

        /// <summary>
        /// 刷新会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshMeetings();
        }

        /// <summary>
        /// 设置新建会议按钮大小
        /// </summary>
        public void SetCreateBtnWidth()
        {
            // Language code '2' gets the wider button; every other code, null included, gets 86.
            if (GlobalData.LanguageCode == "2")
            {
                btnCreateMeeting.Width = 120;
            }
            else
            {
                btnCreateMeeting.Width = 86;
            }
        }

        /// <summary>
        /// 刷新会议
        /// </summary>
        public void RefreshMeetings()
        {
            // The global meeting cache is emptied before the fetch, and ShowMeetingHint becomes
            // the completion callback that receives whether meetings exist. Without a view model
            // nothing is fetched, but the cache is still cleared.
            GlobalData.AllMeetingInfo.Clear();
            if (amvm!=null)
            {
                amvm.GetAllMeetingInfoAsync(ShowMeetingHint, true);
            }
        }

        /// <summary>
        /// 显示有会议和无会议提示
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowMeetingHint(bool isShow)
        {
            // Selection follows the list itself rather than isShow, so a non-empty list reselects
            // its first meeting even when the caller reports none.
            if (amvm.MeetingDetailInfos!=null && amvm.MeetingDetailInfos.Count>0)
            {
                SetSelect();
            }

            if (!isShow)
            {
                gridHint.Visibility = Visibility.Visible;
                // The empty id gives the pane a MeetingDetail bound to no meeting, replacing
                // whatever was shown.
                MeetingDetail md = new MeetingDetail("");
                DetailContainer.Children.Clear();
                DetailContainer.Children.Add(md);
            }
            else
            {
                gridHint.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 新建会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateMeeting_Click(object sender, RoutedEventArgs e)
        {
            // The create dialog is modal; once a meeting is created, the hint is re-evaluated from
            // the current list count.
            CreateMeeting cm = new CreateMeeting(null);
            cm.Owner = Window.GetWindow(this);  //遮罩层用
            cm.MeetingCreated += (obj, arg) =>
            {
                ShowMeetingHint(amvm.MeetingDetailInfos.Count > 0);
            };
            cm.ShowDialog();
        }

        /// <summary>
        /// 左键选中会议样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeetingItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MeetingItem mi = sender as MeetingItem;
            // The clicked item's Uid carries the meeting id used to find it in the list.
            var mditem = amvm.MeetingDetailInfos.FirstOrDefault(m => m.ID.Equals(mi.Uid)); //点击的会议详情
            if (mditem!=null)
            {
                // Remembered so that SetMeetingView can pick a neighbour after a deletion.
                meetingIndex = lvMeetings.SelectedIndex;
                ItemSelectStyle(mditem);
            }

            // The detail is fetched and the pane rebuilt even when the id is not found in the
            // list; only the checked marker depends on the match.
            GetMeetingDetail(mi.Uid,ok=> {
                
                MeetingDetail md =new MeetingDetail(mi.Uid);
                DetailContainer.Children.Clear();
                DetailContainer.Children.Add(md);
            });

            
        }
        /// <summary>
        /// 预览会议场景
        /// </summary>
        public event EventHandler View3DScene;


        /// <summary>
        /// Position of the last selected meeting; it starts at 0, and SetMeetingView uses it to
        /// choose what to show after a deletion.
        /// </summary>
        int meetingIndex = 0;
        private void LvMeetings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised by the ListView update the same index and checked marker as
            // a click does.
            var mditem = lvMeetings.SelectedValue as MeetingDetailInfo;
            if (mditem!=null)
            {
                meetingIndex = lvMeetings.SelectedIndex;
                ItemSelectStyle(mditem);
            }
        }
        /// <summary>
        /// 设置播放响应那个页面
        /// </summary>
        public void SetMeetingView()
        {
            // Picks the meeting at the remembered index, which after a removal is the one that
            // moved up into the deleted slot. If the index has fallen off the end, it takes the
            // one before it. For three meetings with index 2 deleted, two remain; 2 is not below
            // 2, so index 1 is shown. An empty list leaves the pane as it is.
            if (amvm.MeetingDetailInfos.Count>0)
            {
                MeetingDetailInfo md= null;
                if (meetingIndex < amvm.MeetingDetailInfos.Count)
                {
                    md = amvm.MeetingDetailInfos[meetingIndex];
                }
                else
                {
                    int mIndex = meetingIndex - 1;
                    if (mIndex<0)
                    {
                        mIndex = 0;
                    }
                    md = amvm.MeetingDetailInfos[mIndex];
                }

                DetailContainer.Children.Clear();
                MeetingDetail meetingDetail = new MeetingDetail(md.ID);
                DetailContainer.Children.Add(meetingDetail);
                ItemSelectStyle(md);
            }

        }

        /// <summary>
        /// 删除会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeetingItem_DeleteMeeting(object sender, EventArgs e)
        {
            string text1 = (string)this.FindResource("ResAreYouEndDeleteMeeting");
            MeetingItem mi = sender as MeetingItem;
            
            string str= string.Empty;
            // The prompt depends on status: '1' asks to end the meeting. '0' asks to end it once
            // its start time has passed (Compare gives -1 when the start is earlier than now) and
            // to cancel it otherwise. Any other status asks for a plain delete. Each message
            // appends the meeting name in angle brackets and a question mark.
            if (mi.MeetingStatus=="1")  //已经开始删除直接结束会议
            {
                str = text1 + "<"+ mi.MeetingName + ">?";
            }
            else if (mi.MeetingStatus == "0")
            {
                if (DateTime.Compare(DateTime.Parse(mi.MeetingStartTime), DateTime.Now) == -1)   //过了开始时间还没开始的会议（会议时长完成）
                {
                    str = text1 + "<" + mi.MeetingName + ">?";
                }
                else
                    //还没开始的会议
                    str = (string)this.FindResource("ResAreYouCancelDeleteMeeting") + "<" + mi.MeetingName + ">?";
            }
            else
            {
                str = (string)this.FindResource("ResAreYouDeleteMeeting") + "<" + mi.MeetingName + ">?";
            }
            MessageBoxResult mr = InfoBox.Show(str, (string)this.FindResource("ResDeleteMeeting"), MessageBoxButton.YesNo);
            if (mr == MessageBoxResult.Yes)
            {
                // Local state changes only after the delete call reports success; a failed delete
                // leaves the list and the cache as they were.
                amvm.DeleteMeetingAsync(mi.Uid, ok =>
                {
                    if (ok)
                    {
                        try
                        {
                            // Removing raises CollectionChanged, whose handler reselects the first
                            // meeting. SetMeetingView below then moves the selection to the
                            // neighbour of the deleted one.
                            amvm.MeetingDetailInfos.Remove(amvm.MeetingDetailInfos.FirstOrDefault(md => md.ID.Equals(mi.Uid)));
                            // The global cache entry keyed by the meeting id is dropped as well,
                            // keeping the cache in step with the list.
                            if (GlobalData.AllMeetingInfo.Keys.Contains(mi.Uid))
                            {
                                GlobalData.AllMeetingInfo.Remove(mi.Uid);
                            }
                            if (amvm.MeetingDetailInfos != null && amvm.MeetingDetailInfos.Count == 0)
                            {
                                gridHint.Visibility = Visibility.Visible;
                                // When the last meeting goes, View3DScene listeners are raised
                                // with null event data.
                                View3DScene?.Invoke(this, null);
                            }
                            else
                            {
                                gridHint.Visibility = Visibility.Hidden;
                            }
                            SetMeetingView();
                        }
                        catch
                        {
                            
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 会议举报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeetingItem_ComplaintMeeting(object sender, EventArgs e)
        {
            MeetingItem mi = sender as MeetingItem;
            string objectID = mi.Uid;
            // The complaint type is the meeting member of GlobalData.ComplaintType formatted as
            // text, and the current user's id is sent as the reporting member.
            string complaintType = $"{GlobalData.ComplaintType.meeting}";
            string memberID = GlobalData.UserDetailInfo.id;
            GlobalData.Complaint(objectID, complaintType, memberID);
        }
    }

}
