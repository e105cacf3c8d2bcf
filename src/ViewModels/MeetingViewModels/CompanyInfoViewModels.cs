/*
 * Wraps company-group server calls for the UI. Each async method builds a URL from
 * GlobalData.Host, sends the stored account token as a "token" header through DataRequestAdapter,
 * and reports back through optional callbacks or bindable collections. Member lists are built in
 * order: GetMemberDetailsAsync fills MemberDetails, or GetCustomizationMemberAsync fills
 * CustomMembers. GetTransferMembers or GetCustomTransferMembers then copies one of these into
 * TransferMembers, which SearchContacts filters. Logo and quit requests are passed on as events
 * with a null sender, and a single shared view model is reached through Instance.
 */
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
    /// Treats two items as equal when the keys projected by the given function are equal under the
    /// default comparer for C. For example, with p =&gt; p.Id, two records with Id 5 count as
    /// duplicates even if their other fields differ.
    /// </summary>
    public class Compare<T, C> : IEqualityComparer<T>
    {
        private Func<T, C> _getField;
        public Compare(Func<T, C> getfield)
        {
            _getField = getfield;
        }

        public bool Equals(T x, T y)
        {
            // The default comparer handles null keys, so two items whose keys are both null
            // compare equal.
            return EqualityComparer<C>.Default.Equals(_getField(x), _getField(y));
        }

        public int GetHashCode(T obj)
        {
            // Hashing the projected key rather than the whole item keeps the hash code consistent
            // with Equals, which Distinct depends on when it groups items.
            return EqualityComparer<C>.Default.GetHashCode(_getField(obj));
        }
    }
    public static class CommonHelper
    {
        /// <summary>  
        /// 去除重复项  
        /// </summary>  
        public static IEnumerable<T> MyDistinct<T, C>(this IEnumerable<T> source, Func<T, C> getfield)
        {
            // Distinct keeps the first item seen for each key and runs lazily when enumerated. For
            // example, keys 1, 2, 1 yield the first 1 and then 2.
            return source.Distinct(new Compare<T, C>(getfield));
        }
    }

    public class CompanyInfoViewModel : ViewModelBase
    {

        private static readonly object _lock = new object();
        private static CompanyInfoViewModel instance = null;
        /// <summary>
        /// Double-checked locking makes concurrent first reads create only one instance. The outer
        /// null check skips the lock once the instance exists.
        /// </summary>
        internal static CompanyInfoViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new CompanyInfoViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        #region 获取企业信息
        /// <summary>
        /// The id is appended to the query string as given, and a null id produces an empty
        /// companyId value. Because the method is async void, callers cannot await it. The callback
        /// runs only when the response deserializes to a non-null CompanyInfo, so on failure it is
        /// never called.
        /// </summary>
        public async void GetCompanyInfoAsync(string id = null, Action<CompanyInfo> act = null)
        {
            string companyUrl = GlobalData.Host + "/api/companyGroup/detail?companyId=" + id;
            Dictionary<string, string> heads = new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token}
            };
            CompanyInfo companyInfo = await DataRequestAdapter.HttpGetDataAsync<CompanyInfo>(companyUrl, heads);
            if (companyInfo != null)
            {
                act?.Invoke(companyInfo);
            }
        }
        #endregion

        #region 设置企业Logo

        private string logoFile;
        public string LogoFile
        {
            get { return logoFile; }
            set
            {
                logoFile = value;
                RaisePropertyChanged(() => LogoFile);
            }
        }

        /// <summary>
        /// Does not set LogoFile. It only raises LogoChanged with a null sender, leaving
        /// subscribers to apply the logo.
        /// </summary>
        public void SetLogo(string logo)
        {
            LogoChanged?.Invoke(null, logo);
        }
        public event EventHandler<string> LogoChanged;
        #endregion

        #region 获取企业成员
        /// <summary>
        /// Replaced on every GetCompanyGroupMemberAsync call, including with null when the request
        /// returns nothing.
        /// </summary>
        public List<CompanyGroupInfo> CompanyGroupInfos;
        public async void GetCompanyGroupMemberAsync(string id, Action<bool> act = null)
        {
            string membersUrl = GlobalData.Host + "/api/companyGroupMember/list";
            // The group id travels in a second dictionary passed alongside the token header.
            CompanyGroupInfos = await DataRequestAdapter.HttpGetDataAsync<List<CompanyGroupInfo>>(membersUrl,
                new Dictionary<string, string>
                {
                    { "token", GlobalData.Account.token},
                },
                new Dictionary<string, string>
                {
                    { "companyGroupId", id }
                });
            // A group with no members reports false, just as a failed request does.
            if (CompanyGroupInfos != null && CompanyGroupInfos.Count > 0)
            {
                act?.Invoke(true);
            }
            else
            {
                act?.Invoke(false);
            }
        }
        #endregion

        #region 获取群成员详细信息
        private ObservableCollection<ContactDetail> memberDetails;
        public ObservableCollection<ContactDetail> MemberDetails
        {
            get { return memberDetails; }
            set
            {
                memberDetails = value;
                RaisePropertyChanged(() => MemberDetails);
            }
        }

        /// <summary>
        /// The ids are posted as a body object with a single ids property. For a null or empty
        /// result, MemberDetails is left unchanged and the callback is not called.
        /// </summary>
        public async void GetMemberDetailsAsync(List<string> ids, string superID, Action<bool> act = null)
        {
            string detailUrl = GlobalData.Host + "/api/member/batch/detail";
            List<ContactDetail> members = await DataRequestAdapter.HttpPostRequestDataAsync<List<ContactDetail>>(detailUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            }, new { ids = ids });
            if (members != null && members.Count > 0)
            {
                // Only the member whose ID matches superID is flagged. If none matches, no one is
                // marked as creator.
                ContactDetail creator = members.FirstOrDefault(m => m.ID.Equals(superID));
                if (creator != null)
                {
                    creator.IsCreator = "1";
                }
                // The descending sort puts IsCreator "1" ahead of null or lower values. Because
                // OrderByDescending is stable, the remaining members keep the server's order.
                MemberDetails = new ObservableCollection<ContactDetail>(members.OrderByDescending(m => m.IsCreator));
                act?.Invoke(true);
            }
        }
        #endregion

        #region 转让群主成员
        private ObservableCollection<ContactDetail> transferMembers;
        public ObservableCollection<ContactDetail> TransferMembers
        {
            get { return transferMembers; }
            set
            {
                transferMembers = value;
                RaisePropertyChanged(() => TransferMembers);
            }
        }
        /// <summary>
        /// Copies MemberDetails so removals do not touch the bound member list. It then drops the
        /// entries with IDs "add" and "delete" and the current user. Remove returns false for a
        /// FirstOrDefault null when no such entry exists. Any exception stops the later removals
        /// and is ignored.
        /// </summary>
        public void GetTransferMembers()
        {
            if (MemberDetails != null && MemberDetails.Count > 0)
            {
                TransferMembers = new ObservableCollection<ContactDetail>(MemberDetails);
                if (TransferMembers != null && TransferMembers.Count > 0)
                {
                    try
                    {
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals("add")));
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals("delete")));
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals(GlobalData.UserDetailInfo.id)));//去掉自己
                    }
                    catch
                    {
                    }
                }
            }
            
        }
        /// <summary>
        /// Returns null when TransferMembers is null or empty. With empty text it returns the
        /// TransferMembers instance itself, not a copy. Otherwise it builds a new collection
        /// matching a case-sensitive substring of RealName or Mobile; for example, "138" matches
        /// mobile "13800001111".
        /// </summary>
        public ObservableCollection<ContactDetail> SearchContacts(string txt)
        {
            ObservableCollection<ContactDetail> resultGroups = null;

            if(TransferMembers != null && TransferMembers.Count > 0)
            {
                if (string.IsNullOrEmpty(txt))
                {
                    return TransferMembers;
                }
                else
                {
                    resultGroups = new ObservableCollection<ContactDetail>(
                        TransferMembers.Where(cd => (cd.RealName != null && cd.RealName.Contains(txt)) || (cd.Mobile != null && cd.Mobile.Contains(txt))));
                }
            }

            return resultGroups;
        }

        /// <summary>
        /// The response reaches ResponseInfo, which drives the callback, only when it is non-empty.
        /// An empty response leaves the callback uncalled.
        /// </summary>
        public async void DeleteCompanyMembersAsync(string id, List<string> members, Action<bool> act = null)
        {
            string deleteUrl = GlobalData.Host + "/api/companyGroupMember/batch/delete";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            }, new { companyGroupId = id, ids = members });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }

        /// <summary>
        /// Uses the same body shape and callback handling as the delete call, at the add endpoint.
        /// </summary>
        public async void AddCompanyMembersAsync(string id, List<string> members, Action<bool> act = null)
        {
            string addUrl = GlobalData.Host + "/api/companyGroupMember/add";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(addUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            }, new { companyGroupId = id, ids = members });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }
        #endregion

        #region 退出企业
        /// <summary>
        /// Makes no network call. It only raises QuitCompanyGroup with the flag and a null sender.
        /// </summary>
        public void QuitCompany(string flag)
        {
            QuitCompanyGroup?.Invoke(null, flag);
        }
        public event EventHandler<string> QuitCompanyGroup;
        #endregion

        #region 退出当前群
        /// <summary>
        /// Sends only the token header, with no group id. Unlike the add and delete calls, the
        /// response goes to ResponseInfo even when empty, and any exception it throws is ignored.
        /// </summary>
        public async void QuitCompanyGroupAsync(Action<bool> act =null)
        {
            string quitUrl = GlobalData.Host + "/api/companyGroup/quit";
            string response = await DataRequestAdapter.HttpGetDataAsync(quitUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            });
            try
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Follows the same flow as QuitCompanyGroupAsync, against the endpoint for leaving all
        /// groups.
        /// </summary>
        public async void QuitCompanyAllAsync(Action<bool> act = null)
        {
            string quitUrl = GlobalData.Host + "/api/companyGroup/all/quit";
            string response = await DataRequestAdapter.HttpGetDataAsync(quitUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            });
            try
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Posts the group id and the chosen member's id. The callback runs only for a non-empty
        /// response.
        /// </summary>
        public async void AdministratorTransferAsync(string id, string member, Action<bool> act = null)
        {
            string transferUrl = GlobalData.Host + "/api/v2/companyGroup/transfer";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(transferUrl, new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token},
            }, new { companyGroupId = id, memberId = member });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }

        #region 获取自定义中群成员信息
        private ObservableCollection<ContactDetail> customMembers;
        public ObservableCollection<ContactDetail> CustomMembers
        {
            get { return customMembers; }
            set
            {
                customMembers = value;
                RaisePropertyChanged(() => CustomMembers);
            }
        }

        /// <summary>
        /// Clearing first empties any bound view while the request is in flight. For each member, a
        /// nickname from GlobalData.AllContactDetail replaces the server's when that ID is known
        /// locally. A member with isSuper "1" is marked as creator, and if that member is the
        /// current user, GlobalData.IsAdmin is set to true and admin is invoked. IsAdmin is never
        /// reset to false here.
        /// </summary>
        public async void GetCustomizationMemberAsync(Action<bool> act = null , Action<bool> admin = null)
        {
            CustomMembers?.Clear();
            string companyUrl = GlobalData.Host + "/api/companyGroup/all/list";
            Dictionary<string, string> heads = new Dictionary<string, string>
            {
                { "token", GlobalData.Account.token}
            };
            List<CustomizationMember> members = await DataRequestAdapter.HttpGetDataAsync<List<CustomizationMember>>(companyUrl, heads);
            if (members != null && members.Count > 0)
            {
                try
                {
                    members.ForEach(m =>
                    {
                        if (GlobalData.AllContactDetail.Keys.Contains(m.memberVo.ID))
                        {
                            m.memberVo.NickName = GlobalData.AllContactDetail[m.memberVo.ID].NickName;
                        }
                        else if (!string.IsNullOrEmpty(m.memberVo.NickName) && m.memberVo.Mobile != null && m.memberVo.Mobile.EndsWith(m.memberVo.NickName.Substring(1)))
                        {
                        }
                        if(m.isSuper == "1")
                        {
                            m.memberVo.IsCreator = m.isSuper;
                            if (m.memberId == GlobalData.UserDetailInfo.id)
                            {
                                GlobalData.IsAdmin = true;
                                admin?.Invoke(true);
                            }
                        }
                    });
                    // The creator is sorted first, and the other members keep their server order.
                    CustomMembers = new ObservableCollection<ContactDetail>(members.Select(m => m.memberVo).OrderByDescending(m => m.IsCreator));
                }
                catch
                {

                }
                // Reports true for any non-empty server list, even if the try block threw and
                // CustomMembers was not rebuilt.
                act?.Invoke(true);
            }
            else
            {
                act?.Invoke(false);
            }
        }


        /// <summary>
        /// Mirrors GetTransferMembers but copies CustomMembers, removing the same placeholder
        /// entries and the current user.
        /// </summary>
        public void GetCustomTransferMembers()
        {
            if (CustomMembers != null && CustomMembers.Count > 0)
            {
                TransferMembers = new ObservableCollection<ContactDetail>(CustomMembers);
                if (TransferMembers != null && TransferMembers.Count > 0)
                {
                    try
                    {
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals("add")));
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals("delete")));
                        TransferMembers.Remove(TransferMembers.FirstOrDefault(c => c.ID.Equals(GlobalData.UserDetailInfo.id)));//去掉自己
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Adds members to a custom group by posting the group id and member ids. The callback runs
        /// only when the response is non-empty.
        /// </summary>
        public async void AddCustomizationMembersAsync(string id, List<string> members, Action<bool> act = null)
        {
            string addUrl = GlobalData.Host + "/api/companyGroup/all/addMember";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(addUrl,
                new Dictionary<string, string>
                {
                    { "token", GlobalData.Account.token},
                },
                new { companyGroupId = id, ids = members });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }

        /// <summary>
        /// Removes members from a custom group with the same body and callback handling as the add
        /// call.
        /// </summary>
        public async void DeleteCustomizationMembersAsync(string id, List<string> members, Action<bool> act = null)
        {
            string deleteUrl = GlobalData.Host + "/api/companyGroup/all/batch/delMember";
            string response = await DataRequestAdapter.HttpPostRequestDataAsync(deleteUrl,
                new Dictionary<string, string>
                {
                    { "token", GlobalData.Account.token},
                },
                new { companyGroupId = id, ids = members });
            if (!string.IsNullOrEmpty(response))
            {
                DataRequestAdapter.ResponseInfo(response, act);
            }
        }

        #endregion

    }
}
