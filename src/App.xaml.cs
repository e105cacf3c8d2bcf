using System.Windows;
using MeetingBar.Universals;

namespace MeetingBar
{
    /// <summary>
    /// Starts the program: App.xaml merges the styles and the Chinese strings (Login switches the language),
    /// then opens Login.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Device id, meeting files folder and version.dat.
            GlobalData.InitializeData();
            base.OnStartup(e);
        }
    }
}
