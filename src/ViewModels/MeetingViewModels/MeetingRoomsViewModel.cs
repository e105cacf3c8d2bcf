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
    /// The user's meeting rooms, shared by the rooms page, the activation page and the settings menu.
    /// </summary>
    public class MeetingRoomsViewModel : ViewModelBase
    {
        private static readonly object _lock = new object();
        private static MeetingRoomsViewModel instance = null;

        internal static MeetingRoomsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new MeetingRoomsViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private ObservableCollection<MeetingRoomInfo> meetingRooms;
        public ObservableCollection<MeetingRoomInfo> MeetingRooms
        {
            get { return meetingRooms; }
            set
            {
                meetingRooms = value;
                RaisePropertyChanged(() => MeetingRooms);
            }
        }

        /// <summary>
        /// act(true) when the user has at least one room, act(false) otherwise.
        /// </summary>
        public async void GetMeetingRoomInfoAsync(Action<bool> act = null)
        {
            string roomsUrl = GlobalData.Host + "/api/meetingRoom/list";
            List<MeetingRoomInfo> rooms = await DataRequestAdapter.HttpGetDataAsync<List<MeetingRoomInfo>>(roomsUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            });
            if (rooms != null && rooms.Count > 0)
            {
                MeetingRooms = new ObservableCollection<MeetingRoomInfo>(rooms);
                act?.Invoke(true);
            }
            else
            {
                act?.Invoke(false);
            }
        }

        public async void RoomRenameAsync(string roomId, string name, Action<bool> act = null)
        {
            string renameUrl = GlobalData.Host + "/api/meetingRoom/rename";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(renameUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            }, new { roomId = roomId, roomName = name });
            if (string.IsNullOrEmpty(response))
            {
                act?.Invoke(false);
                return;
            }
            DataRequestAdapter.ResponseInfo(response, ok =>
            {
                if (ok)
                {
                    MeetingRoomInfo room = MeetingRooms?.FirstOrDefault(r => r.ID == roomId);
                    if (room != null) room.RoomName = name;
                }
                act?.Invoke(ok);
            });
        }
    }
}
