/*
 * Shows a seat map built from a grid of cell codes, lets the user seat attendees by clicking
 * seats, and hands the result back through ReturnSelectedSeat. The constructor stores the grid and
 * any earlier seating, and copies the attendees into a list of people not yet seated. Loaded then
 * draws the seats with SetSeats and replays the earlier seating onto them. Seat clicks either open
 * a picker or clear the seat. Selects, AttendeeIDs, SeatDic and mmvm.SelectContacts are kept in
 * step so that each person is either seated or still in the picker list.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MeetingBar.ViewModels.MeetingViewModels;
using MeetingBar.Views.CustomControls;
using MeetingBar.Views.CustomControls.MainMeeting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeetingBar.Views.Windows
{
    public partial class SceneSeatLayout : Window
    {
        /// <summary>
        /// Row index x, column index y. A cell that is null or "k" is empty, a code starting with
        /// "g" is a group label, and any other code is a seat number that must parse as an int.
        /// </summary>
        private List<List<string>> sceneSeats;
        private string seatGroup;

        /// <summary>
        /// Member and seat pairs for everyone seated; a ReturnSelectedSeat handler reads these from
        /// the sender.
        /// </summary>
        public List<SelectedSeat> Selects = new List<SelectedSeat>();
        /// <summary>
        /// Earlier seating passed to the constructor, replayed in Loaded.
        /// </summary>
        public List<SelectedSeat> TempSelects = new List<SelectedSeat>();
        /// <summary>
        /// Seated member IDs, added and removed together with Selects.
        /// </summary>
        public List<string> AttendeeIDs = new List<string>();
        /// <summary>
        /// Its SelectContacts holds the attendees not yet seated: a person is removed when seated
        /// and added back when unseated.
        /// </summary>
        private MembersManagementViewModel mmvm = null;
        /// <summary>
        /// Keyed by lowercased seat code. Only the first seat drawn with a given code is stored.
        /// </summary>
        public Dictionary<string, Seat> SeatDic = new Dictionary<string, Seat>();
        /// <summary>
        /// Seat numbers above this are marked special. A value above 25 also shows the special
        /// hint.
        /// </summary>
        private int Scale = 0;
        /// <summary>
        /// Pixel size of one grid cell, used for positions and window size.
        /// </summary>
        private double cellSize = 50;
        private int count = 0;

        public SceneSeatLayout()
        {
            InitializeComponent();

            Loaded += SceneSeatLayout_Loaded;
        }

        public SceneSeatLayout(List<List<string>> seats, List<ContactDetail> attendees = null, int scale = 0, List<SelectedSeat> selects = null)
        {
            InitializeComponent();
            this.Scale = scale;

            sceneSeats = seats;

            if (selects != null)//如果不为null，说明是二次设置的站位图，已选总入座情况做记录
                this.TempSelects.AddRange(selects);

            mmvm = new MembersManagementViewModel();

            // A new collection is built from the attendees, so later removals do not change the
            // caller's list.
            mmvm.SelectContacts = new System.Collections.ObjectModel.ObservableCollection<ContactDetail>(attendees ?? new List<ContactDetail>());

            Loaded += SceneSeatLayout_Loaded;

            //重新声明一个变量 获取资源组
            seatGroup = TryFindResource("ResSeatsGroup").ToString();
        }

        /// <summary>
        /// 初始化一些控件数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SceneSeatLayout_Loaded(object sender, RoutedEventArgs e)
        {
            WinState winState = new WinState();
            winState.Window = this;
            winState.IsExit = false;
            winState.CanResize = false;
            gridState.Children.Add(winState);

            // Seats must exist before the replay below, because it looks them up in SeatDic.
            if (sceneSeats.Count > 0)
            {
                SetSeats(sceneSeats);
            }

            if (TempSelects.Count > 0)
            {
                foreach (var item in TempSelects)
                {
                    // An entry is dropped silently if its seat is not in the grid or its member is
                    // not among the attendees, so Selects can end up shorter than TempSelects.
                    if (SeatDic.ContainsKey(item.seatNum))
                    {
                        var sCont = mmvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(item.memberId));
                        if (sCont != null)
                        {
                            SeatDic[item.seatNum].SetOne(sCont.NickName, item.memberId);
                            Selects.Add(new SelectedSeat() { memberId = item.memberId, seatNum = item.seatNum });
                            AttendeeIDs.Add(item.memberId);

                            //刷新未入座成员列表
                            mmvm.SelectContacts.Remove(sCont);
                        }
                    }
                }
            }

            if (Scale > 25)
            {
                imgSpecial.Visibility = Visibility.Visible;
                txtSpecial.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 设置座位
        /// </summary>
        /// <param name="seats"></param>
        private void SetSeats(List<List<string>> seats)
        {
            this.count = 0;

            if (seats.Count > 0)
            {
                for (int x = 0; x < seats.Count; x++)
                {
                    for (int y = 0; y < seats[x].Count; y++)
                    {
                        // Codes are compared lowercased, so "K" and "G" work as well.
                        if (seats[x][y] == null || seats[x][y].ToLower() == "k")//null则说明未排座，k则说明间隔
                            continue;

                        if (seats[x][y].ToLower().StartsWith("g"))//分组
                        {
                            // For "g3", the label reads "3" followed by the group resource text
                            // and is right-aligned in its cell.
                            TextBlock tb = new TextBlock()
                            {
                                FontWeight = FontWeights.Bold,
                                TextAlignment = TextAlignment.Right,
                                Width = this.cellSize,
                                Text = seats[x][y].ToLower().Substring(1) + seatGroup
                            };
                            // Row maps to Top and column to Left; cell [2][5] lands at Top 100,
                            // Left 250.
                            Canvas.SetTop(tb, x * this.cellSize);
                            Canvas.SetLeft(tb, y * this.cellSize);

                            canvasSeat.Children.Add(tb);
                            continue;
                        }

                        string seatNum = seats[x][y].ToLower();

                        //其他，则为座位
                        Seat seat = new Seat() { Tag = seatNum, Top = x * this.cellSize, Left = y * this.cellSize };
                        // With Scale 25, seat "30" is drawn as special. A code that is not numeric
                        // and not "k" or "g…" makes int.Parse throw.
                        if (int.Parse(seatNum) > this.Scale)
                            seat.SetSpecial();
                        // A repeated code is still drawn and clickable, but the replay in Loaded
                        // cannot reach it.
                        if (!SeatDic.Keys.Contains(seatNum))
                            SeatDic.Add(seatNum, seat);

                        //绑定点击事件
                        seat.MouseDown += (o, e) =>
                        {
                            Seat seatSelected = o as Seat;
                            // IsSelected on the clicked seat decides between seating someone and
                            // clearing the seat.
                            if (!seatSelected.IsSelected)//未选中
                            {
                                //从这个人员列表当中进行选择；
                                if (mmvm.SelectContacts.Count > 0)
                                {
                                    // The picker gets the live list of people not yet seated.
                                    SelectableMembers smers = new SelectableMembers(mmvm.SelectContacts);
                                    smers.Owner = Window.GetWindow(this);

                                    //添加选择之后所做的处理
                                    smers.ReturnAttendee += (sender, arg) =>
                                    {
                                        //走到这里，已经选择完成了
                                        SelectableMemberItem smi = sender as SelectableMemberItem;
                                        //seat显示名称
                                        seat.SetOne(smi.ContactName, smi.Uid);
                                        // The seat number comes from Tag, which holds the
                                        // lowercased code.
                                        Selects.Add(new SelectedSeat() { memberId = smi.Uid, seatNum = seatSelected.Tag.ToString() });
                                        AttendeeIDs.Add(smi.Uid);

                                        //刷新未入座成员列表
                                        mmvm.SelectContacts.Remove(mmvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(smi.Uid)));
                                        smers.Close();
                                    };
                                    // Modal, so the handler above runs and closes the picker
                                    // before this call returns.
                                    smers.ShowDialog();
                                }
                                else
                                {
                                    // Everyone is already seated, so there is no one to pick.
                                    InfoBox.Show(TryFindResource("ResArrangedSeats").ToString(), "", MessageBoxButton.OK);
                                }
                            }
                            else if (seatSelected.IsSelected)//已选中，需要取消该座位入座人员
                            {
                                // The seat is cleared first; the bookkeeping below works from the
                                // seat's Uid.
                                seat.SetNoOne();


                                //从临时选择记录中删除此人
                                try
                                {
                                    //删除入座记录
                                    Selects.Remove(Selects.FirstOrDefault(ss => ss.memberId.Equals(seatSelected.Uid)));
                                    //需要从AttendeeIDs这个里面把本条数据删除
                                    AttendeeIDs.Remove(seatSelected.Uid);

                                    //将其添加回未入座成员列表，之前添加此人将其删除的，要放回来
                                    if (!mmvm.SelectContacts.Contains(mmvm.SelectContacts.FirstOrDefault(cd => cd.ID.Equals(seatSelected.Uid))))
                                    {
                                        // The person is restored from the global contact directory
                                        // or, if they are the current user, rebuilt from the
                                        // account details. Otherwise they do not come back into
                                        // the picker list.
                                        if (GlobalData.AllContactDetail.Keys.Contains(seatSelected.Uid))
                                        {
                                            mmvm.SelectContacts.Add(
                                            GlobalData.AllContactDetail.Values.FirstOrDefault(cd =>
                                            cd.ID.Equals(seatSelected.Uid)
                                            ));
                                        }
                                        else if (seatSelected.Uid == GlobalData.UserDetailInfo.id)
                                        {
                                            mmvm.SelectContacts.Add(new ContactDetail()
                                            {
                                                ID = GlobalData.UserDetailInfo.id,
                                                NickName = GlobalData.Account.name,
                                                Mobile = GlobalData.UserDetailInfo.mobile,
                                                HeadImg = GlobalData.UserDetailInfo.headImg
                                            });
                                        }
                                    }
                                }
                                catch { }
                            }
                        };

                        canvasSeat.Children.Add(seat);
                        count++;
                    }
                }

                //重新定义面板大小
                double rowCount = 2.0;
                double colCount = 0.0;
                // Size adjustments in whole cells, chosen by seat count. The default adds two rows
                // of height. For 64 seats on a 10×12 grid, height is 50·10 + 4·50 = 700 and width
                // is 50·12 − 2·50 = 500.
                if ((count >= 60) && (count <= 70))
                {
                    rowCount = 4;
                    colCount = -2.0;
                }
                else if ((count >= 120) && (count <= 130))
                {
                    rowCount = 3.0;
                    colCount = -1.0;
                }
                else if (count == 25)
                {
                    // With exactly 25 seats, height loses half a row and width gains two columns.
                    rowCount = -0.5;
                    colCount = 2.0;
                }

                double newheight = cellSize * seats.Count + (rowCount * cellSize);
                // Width is based on the first row's length, so rows are expected to be equal in
                // length.
                double newwidth = cellSize * seats[0].Count + (colCount * cellSize);

                canvasSeat.Height = newheight;
                canvasSeat.Width = newwidth;

                // The window takes the same size as the canvas.
                this.Width = newwidth;
                this.Height = newheight;

                this.UpdateLayout();
            }
        }


        /// <summary>
        /// 确定按钮事件，保存座位信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            //需要将选择的数据进行传递，
            if (ReturnSelectedSeat != null)
            {
                // Passes null event args; subscribers read the seating from the sender. Raised
                // before Close so the data is still in place.
                ReturnSelectedSeat(this, null);
            }

            Close();
        }

        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without raising ReturnSelectedSeat, so the seating is not handed back.
            Close();
        }

        /// <summary>
        /// 左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not down, which is why it is wrapped.
                this.DragMove();
            }
            catch { }
        }

        //返回入座数据
        public event EventHandler ReturnSelectedSeat;
    }
}
