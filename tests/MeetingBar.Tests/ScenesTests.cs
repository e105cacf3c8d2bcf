using System.Windows.Input;
using MeetingBar.MeetingScenes;
using Xunit;

namespace MeetingBar.Tests
{
    /// <summary>KeyCodeUtility with the KeyMap.txt shipped beside the application.</summary>
    public class ScenesTests
    {
        [Fact]
        public void Letter_ShiftAndCapsLockCancelOut()
        {
            Assert.Equal('a', KeyCodeUtility.ChangeKeyCode(Key.A, ModifierKeys.None, false));
            Assert.Equal('Z', KeyCodeUtility.ChangeKeyCode(Key.Z, ModifierKeys.Shift, false));
            Assert.Equal('Q', KeyCodeUtility.ChangeKeyCode(Key.Q, ModifierKeys.None, true));
            Assert.Equal('q', KeyCodeUtility.ChangeKeyCode(Key.Q, ModifierKeys.Shift | ModifierKeys.Control, true));
        }

        [Fact]
        public void ShiftedKey_UsesShiftTableThenFallsBackToNormal()
        {
            Assert.Equal('!', KeyCodeUtility.ChangeKeyCode(Key.D1, ModifierKeys.Shift, false));
            Assert.Equal('?', KeyCodeUtility.ChangeKeyCode(Key.OemQuestion, ModifierKeys.Shift, false));
            Assert.Equal(' ', KeyCodeUtility.ChangeKeyCode(Key.Space, ModifierKeys.Shift, false));
        }

        [Fact]
        public void MappedKey_FromNormalTable_UnmappedIsZero()
        {
            Assert.Equal('1', KeyCodeUtility.ChangeKeyCode(Key.D1, ModifierKeys.None, true));
            Assert.Equal('7', KeyCodeUtility.ChangeKeyCode(Key.NumPad7, ModifierKeys.None, false));
            Assert.Equal(13, KeyCodeUtility.ChangeKeyCode(Key.Enter, ModifierKeys.None, false));
            Assert.Equal(0, KeyCodeUtility.ChangeKeyCode(Key.F5, ModifierKeys.None, false));
        }
    }
}
