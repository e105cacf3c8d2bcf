using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals;
using MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MeetingBar.ViewModels.MeetingViewModels
{
    /// <summary>
    /// The user's meetings on the meeting service: list, detail, invitation, create, join and
    /// delete. Details are kept in GlobalData.AllMeetingInfo by meeting ID.
    /// </summary>
    public class AllMeetingViewModel : ViewModelBase
    {
        private static readonly object _lock = new object();
        private static AllMeetingViewModel instance = null;
        /// <summary>
        /// The token the list was fetched with; a later non-refresh fetch with the same token reuses it.
        /// </summary>
        private string loadedToken = null;

        public static AllMeetingViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new AllMeetingViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private static Dictionary<string, string> Heads()
        {
            return new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token}
            };
        }

        #region 会议列表
        /// <summary>
        /// Refilled in place and never replaced, because AllMeeting watches its CollectionChanged.
        /// </summary>
        public ObservableCollection<MeetingDetailInfo> MeetingDetailInfos { get; } = new ObservableCollection<MeetingDetailInfo>();

        /// <summary>
        /// act gets whether the user has meetings. Without isRefresh, a list fetched before with the
        /// same token is reused. A failed fetch keeps the list as it was.
        /// </summary>
        public async void GetAllMeetingInfoAsync(Action<bool> act, bool isRefresh)
        {
            if (loadedToken == GlobalData.Account.token && !isRefresh)
            {
                act?.Invoke(MeetingDetailInfos.Count > 0);
                return;
            }
            string listUrl = GlobalData.Host + "/api/meeting/list";
            List<MeetingDetailInfo> meetings = await DataRequestAdapter.HttpGetDataAsync<List<MeetingDetailInfo>>(listUrl, Heads());
            if (meetings != null)
            {
                loadedToken = GlobalData.Account.token;
                MeetingDetailInfos.Clear();
                foreach (var meeting in meetings)
                {
                    GlobalData.AllMeetingInfo[meeting.ID] = meeting;
                    MeetingDetailInfos.Add(meeting);
                }
            }
            act?.Invoke(MeetingDetailInfos.Count > 0);
        }
        #endregion

        #region 会议详情
        /// <summary>
        /// Stores the fetched detail in GlobalData.AllMeetingInfo, where MeetingDetail reads it.
        /// </summary>
        public async void GetMeetingDetail(string id, Action<bool> act)
        {
            string detailUrl = GlobalData.Host + "/api/meeting/detail";
            MeetingDetailInfo detail = await DataRequestAdapter.HttpGetDataAsync<MeetingDetailInfo>(detailUrl, Heads(),
                new Dictionary<string, string> { { "id", id } });
            if (detail != null)
            {
                GlobalData.AllMeetingInfo[id] = detail;
            }
            act?.Invoke(detail != null);
        }
        #endregion

        #region 邀请详情
        private MeetingDetailInfo invitationDetail;
        public MeetingDetailInfo InvitationDetail
        {
            get { return invitationDetail; }
            set
            {
                invitationDetail = value;
                RaisePropertyChanged(() => InvitationDetail);
            }
        }

        /// <summary>
        /// act is called only when the invitation was found; InvitationDetail then holds it.
        /// </summary>
        public async void GetInvitationDetailAsync(string id, Action<bool?> act)
        {
            string invitationUrl = GlobalData.Host + "/api/meeting/invitation/detail";
            MeetingDetailInfo detail = await DataRequestAdapter.HttpGetDataAsync<MeetingDetailInfo>(invitationUrl, Heads(),
                new Dictionary<string, string> { { "id", id } });
            if (detail != null)
            {
                InvitationDetail = detail;
                act?.Invoke(true);
            }
        }

        /// <summary>
        /// Adds the current user to the meeting's participants.
        /// </summary>
        public async void JoinMeetingAsync(string id, Action<bool> act)
        {
            string joinUrl = GlobalData.Host + "/api/meeting/join";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(joinUrl, Heads(), new { id = id });
            DataRequestAdapter.ResponseInfo(response, act);
        }
        #endregion

        #region 新建会议
        /// <summary>
        /// Times are "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public async void CreateMeetingAsync(string name, string startTime, string endTime, List<string> memberIds, Action<bool> act)
        {
            string addUrl = GlobalData.Host + "/api/meeting/add";
            MeetingDetailInfo meeting = await DataRequestAdapter.HttpPostRequestDataAsync<MeetingDetailInfo>(addUrl, Heads(),
                new { meetingName = name, startTime = startTime, endTime = endTime, memberIds = memberIds });
            act?.Invoke(meeting != null);
        }
        #endregion

        #region 删除会议
        /// <summary>
        /// The creator's delete cancels or ends the meeting for everyone; a participant's delete
        /// takes the meeting off their own list.
        /// </summary>
        public async void DeleteMeetingAsync(string id, Action<bool> act)
        {
            string deleteUrl = GlobalData.Host + "/api/meeting/delete";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl, Heads(), new { id = id });
            DataRequestAdapter.ResponseInfo(response, act);
        }
        #endregion

        /// <summary>
        /// Puts the user's new avatar into the participants of the meetings held here.
        /// </summary>
        public void UpdateUserAvatar()
        {
            string myId = GlobalData.UserDetailInfo.id;
            foreach (var meeting in MeetingDetailInfos.Concat(GlobalData.AllMeetingInfo.Values))
            {
                meeting.Participants?.FindAll(p => p.MemberID == myId).ForEach(p => p.HeadImg = GlobalData.UserDetailInfo.headImg);
            }
        }
    }
}
