namespace MeetingBar.Models.MeetingModels
{
    public class CompanyInfo
    {
        public string ID { get; set; }
        public string CompanyName { get; set; }
        public string LogoImage { get; set; }
    }
}
