namespace MeetingBar.Models.FileModels
{
    /// <summary>
    /// A file on the server; FilePath is the URL it is served from.
    /// </summary>
    public class FileDetail
    {
        public string ID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
