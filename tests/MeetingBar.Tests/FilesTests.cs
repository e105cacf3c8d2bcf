using System;
using System.IO;
using System.Linq;
using MeetingBar.Models.FileModels;
using MeetingBar.ViewModels.FileViewModels;
using Xunit;

namespace MeetingBar.Tests
{
    public class FilesTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mb-files-" + Guid.NewGuid().ToString("N"));

        public FilesTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "Report.PDF"), "12345");
            File.WriteAllText(Path.Combine(dir, "notes.docx"), "ab");
            File.WriteAllText(Path.Combine(dir, "sub", "inner.txt"), "x");
        }

        // GlobalData is internal to the application.
        static void SetFilesDir(string d) =>
            typeof(FileViewModel).Assembly.GetType("MeetingBar.Universals.GlobalData").GetProperty("MeetingFilesDir").SetValue(null, d);

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LocalListingShowsTheDownloadedFilesOnly()
        {
            SetFilesDir(dir);
            FileViewModel.Instance.GetLocalMeetingFiles();
            var files = FileViewModel.Instance.MeetingFiles.OrderBy(f => f.FileName).ToList();
            Assert.Equal(new[] { "notes.docx", "Report.PDF" }, files.Select(f => f.FileName));
            Assert.Equal(new[] { "2", "5" }, files.Select(f => f.FileSize));
            Assert.Equal("notes.docx", files[0].FileID);

            // The list on screen keeps the same collection, so a refresh after a search reaches it.
            var shown = FileViewModel.Instance.MeetingFiles;
            SetFilesDir(Path.Combine(dir, "missing"));
            FileViewModel.Instance.GetLocalMeetingFiles();
            Assert.Same(shown, FileViewModel.Instance.MeetingFiles);
            Assert.Empty(shown);
        }

        [Fact]
        public void SearchMatchesPartOfTheNameIgnoringCase()
        {
            SetFilesDir(dir);
            var fvm = FileViewModel.Instance;
            fvm.GetLocalMeetingFiles();
            Assert.Equal(new[] { "Report.PDF" }, fvm.SearchFiles("pdf").Cast<MeetingFile>().Select(f => f.FileName));
            Assert.Empty(fvm.SearchFiles("xls").Cast<MeetingFile>());
            Assert.Same(fvm.MeetingFiles, fvm.SearchFiles(""));
        }
    }
}
