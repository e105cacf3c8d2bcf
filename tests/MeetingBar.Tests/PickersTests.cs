using System.Collections.ObjectModel;
using System.Linq;
using MeetingBar.Models.MeetingModels;
using MeetingBar.ViewModels.MeetingViewModels;
using Xunit;

namespace MeetingBar.Tests
{
    public class PickersTests
    {
        [Fact]
        public void MembersSearch_MatchesNicknameTagOrMobile()
        {
            var mmvm = new MembersManagementViewModel();
            mmvm.ContactDetails = new ObservableCollection<ContactDetail>
            {
                new ContactDetail { ID = "1", NickName = "Bob", GroupTag = "B", Mobile = "13800000001" },
                new ContactDetail { ID = "2", NickName = "Amy", GroupTag = "A", Mobile = "13900000002" },
                new ContactDetail { ID = "3", NickName = null, GroupTag = null, Mobile = null },
            };

            Assert.Same(mmvm.ContactDetails, mmvm.SearchContacts(""));
            Assert.Equal(new[] { "2" }, mmvm.SearchContacts("my").Select(c => c.ID));
            Assert.Equal(new[] { "1" }, mmvm.SearchContacts("b").Select(c => c.ID));
            Assert.Equal(new[] { "2" }, mmvm.SearchContacts("139").Select(c => c.ID));
            Assert.Empty(mmvm.SearchContacts("zz"));
        }
    }
}
