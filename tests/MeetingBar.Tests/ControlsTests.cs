using System.Linq;
using MeetingBar.ViewModels.AreaCodeViewModels;
using Xunit;

namespace MeetingBar.Tests
{
    public class ControlsTests
    {
        [Theory]
        [InlineData("", "86,852,853,886")]
        [InlineData("85", "852,853")]
        [InlineData("+886", "886")]
        [InlineData("香港", "852")]
        public void AreaCodeSearchMatchesCodePrefixOrAreaName(string text, string codes)
        {
            var found = AreaCodeViewModel.Instance.SearchAreaCode(text).Select(c => c.Key);
            Assert.Equal(codes, string.Join(",", found));
        }
    }
}
