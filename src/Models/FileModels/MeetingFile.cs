namespace MeetingBar.Models.FileModels
{
    /// <summary>
    /// A file in the files list: one of the user's cloud files, or a downloaded file found in
    /// GlobalData.MeetingFilesDir (then FileID is its name and FilePath its local path).
    /// </summary>
    public class MeetingFile
    {
        public string FileID { get; set; }
        public string FileName { get; set; }
        /// <summary>Size in bytes, as text (FileItem parses it).</summary>
        public string FileSize { get; set; }
        public string FilePath { get; set; }
        public string CreateTime { get; set; }
    }
}
