using MeetingBar.Models.FileModels;
using MeetingBar.Universals;
using MVVM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace MeetingBar.ViewModels.FileViewModels
{
    /// <summary>
    /// The files tab's data: the user's cloud files or the downloaded ones, in one shared list.
    /// </summary>
    public class FileViewModel : ViewModelBase
    {
        private static readonly object _lock = new object();
        private static FileViewModel instance = null;

        public static FileViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new FileViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        private ObservableCollection<MeetingFile> meetingFiles = new ObservableCollection<MeetingFile>();
        public ObservableCollection<MeetingFile> MeetingFiles
        {
            get { return meetingFiles; }
            set
            {
                meetingFiles = value;
                RaisePropertyChanged(() => MeetingFiles);
            }
        }

        /// <summary>
        /// Fetches the user's cloud files whose names contain key (all of them when key is empty).
        /// act(false) covers both a failed request and an empty list.
        /// </summary>
        public async void GetMeetingFilesAsync(string key, Action<bool> act = null)
        {
            string listUrl = GlobalData.Host + "/api/file/list";
            List<MeetingFile> files = await DataRequestAdapter.HttpGetDataAsync<List<MeetingFile>>(listUrl,
                new Dictionary<string, string>
                {
                    { "token", GlobalData.Account.token }
                },
                new Dictionary<string, string>
                {
                    { "key", DataRequestAdapter.UrlEncode(key) }
                });
            if (files != null)
            {
                MeetingFiles.Clear();
                foreach (var f in files)
                {
                    MeetingFiles.Add(f);
                }
            }
            act?.Invoke(files != null && files.Count > 0);
        }

        /// <summary>
        /// Refills MeetingFiles in place with the files in GlobalData.MeetingFilesDir (not its
        /// subfolders). A missing folder gives an empty list.
        /// </summary>
        public void GetLocalMeetingFiles()
        {
            MeetingFiles.Clear();
            string dir = GlobalData.MeetingFilesDir;
            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                foreach (var fi in new DirectoryInfo(dir).GetFiles())
                {
                    MeetingFiles.Add(new MeetingFile
                    {
                        FileID = fi.Name,
                        FileName = fi.Name,
                        FileSize = fi.Length.ToString(),
                        FilePath = fi.FullName,
                        CreateTime = fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm")
                    });
                }
            }
        }

        /// <summary>
        /// The files whose names contain txt, ignoring case. An empty text gives the whole list.
        /// </summary>
        public IEnumerable SearchFiles(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return MeetingFiles;
            }
            return new ObservableCollection<MeetingFile>(
                MeetingFiles.Where(f => f.FileName != null && f.FileName.IndexOf(txt, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        public async void DeleteFileAsync(string fileId, Action<bool> act = null)
        {
            string deleteUrl = GlobalData.Host + "/api/file/delete";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            }, new { id = fileId });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }

        /// <summary>
        /// act gets the file's name and download URL; it is not called when the request fails.
        /// </summary>
        public async void GetFileDetailAsync(string fileId, Action<FileDetail> act = null)
        {
            string detailUrl = GlobalData.Host + "/api/file/detail";
            FileDetail file = await DataRequestAdapter.HttpGetDataAsync<FileDetail>(detailUrl,
                new Dictionary<string, string>
                {
                    { "token", GlobalData.Account.token }
                },
                new Dictionary<string, string>
                {
                    { "id", fileId }
                });
            if (file != null)
            {
                act?.Invoke(file);
            }
        }

        public async void RenameFileAsync(string fileId, string newName, Action<bool> act = null)
        {
            string renameUrl = GlobalData.Host + "/api/file/rename";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(renameUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token }
            }, new { id = fileId, name = newName });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, (ok) =>
                {
                    var file = MeetingFiles.FirstOrDefault(f => f.FileID == fileId);
                    if (ok && file != null)
                    {
                        file.FileName = newName;
                    }
                    act?.Invoke(ok);
                });
            }
        }
    }
}
