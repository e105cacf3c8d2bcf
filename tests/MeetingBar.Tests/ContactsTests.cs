using MeetingBar.Models.MeetingModels;
using MeetingBar.Universals.DBQuery;
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace MeetingBar.Tests
{
    public class ContactsTests
    {
        [Fact]
        public void CardRenamesAndDeletesTheContactInTheLocalDatabase()
        {
            string id = Guid.NewGuid().ToString("N"), other = Guid.NewGuid().ToString("N");
            var cid = new ContactInfoData();
            cid.InsertContactInfo(new ContactDetail { ID = id, NickName = "Bob", Mobile = "13800000002", AreaCode = "86", GroupTag = "B" });
            cid.InsertContactInfo(new ContactDetail { ID = other, NickName = "Ann", GroupTag = "A" });
            cid.Dispose();

            var ccvm = new ContactCardViewModel();
            ccvm.UpdateContactFromDb(id, "张三", "Z");
            cid = new ContactInfoData();
            var cd = cid.GetContactDetails().Single(c => c.ID == id);
            cid.Dispose();
            Assert.Equal(new[] { "张三", "Z", "13800000002", "86" }, new[] { cd.NickName, cd.GroupTag, cd.Mobile, cd.AreaCode });

            ccvm.DeleteContactFromDb(id);
            cid = new ContactInfoData();
            var ids = cid.GetContactDetails().Select(c => c.ID).ToList();
            cid.DeleteContactInfo(other);
            cid.Dispose();
            Assert.DoesNotContain(id, ids);
            Assert.Contains(other, ids);
        }

        [Fact]
        public void GroupMembersAreTheListedContactsInTheGroupsOrder()
        {
            var bob = new ContactDetail { ID = "2", NickName = "Bob" };
            var ann = new ContactDetail { ID = "1", NickName = "Ann" };
            var group = new GroupInfo
            {
                ID = "9",
                Members = new[] { "2", "1", "2" }.Select(m => new GroupMember { GroupId = "9", MemberID = m }).ToList()
            };
            var other = new GroupInfo { ID = "8", Members = new List<GroupMember> { new GroupMember { GroupId = "8", MemberID = "3" } } };
            bool done = false;

            var gmvm = new GroupMembersViewModel();
            gmvm.GetGroupMembersDetail("9", new List<GroupInfo> { other, group }, new ObservableCollection<ContactDetail> { ann, bob }, () => done = true);

            Assert.True(done);
            Assert.Equal(new[] { bob, ann }, gmvm.MemberDetails.ToArray());
        }

        [Fact]
        public void SearchesSkipContactsWithoutNameOrMobile()
        {
            var cvm = new ContactsViewModel();
            cvm.ContactDetails = new ObservableCollection<ContactDetail>
            {
                new ContactDetail { ID = "1", NickName = null, GroupTag = "#", Mobile = "13800000001" },
                new ContactDetail { ID = "2", NickName = "Ann", GroupTag = "A", Mobile = null },
            };
            Assert.Equal(new[] { "1" }, cvm.SearchContacts("138").Select(c => c.ID));

            var civm = new CompanyInfoViewModel();
            civm.TransferMembers = new ObservableCollection<ContactDetail>
            {
                new ContactDetail { ID = "3", RealName = null, Mobile = null },
                new ContactDetail { ID = "4", RealName = "张三", Mobile = "13800000004" },
            };
            Assert.Equal(new[] { "4" }, civm.SearchContacts("张").Select(c => c.ID));
        }
    }
}
