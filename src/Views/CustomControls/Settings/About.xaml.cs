/*
 * Settings page that shows the application's assembly version once loaded and opens the vendor's
 * website or privacy page through explorer.exe, ignoring any error from starting the process.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// 5_2 关于
    /// </summary>
    public partial class About : UserControl
    {

        public About()
        {
            InitializeComponent();
            this.Loaded += About_Loaded;
        }
        private void About_Loaded(object sender, RoutedEventArgs e)
        {
            // The version comes from the resource assembly's name and is shown as its full dotted
            // version string.
            txtVersion.Text = Application.ResourceAssembly.GetName().Version.ToString();
        }

        private void Website_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures are swallowed, so a launch that fails leaves the page unchanged with no
                // message.
                Process.Start("explorer.exe", "http://www.meetvendor.example/");
            }
            catch
            {

            }
        }

        private void Agreement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("explorer.exe", "http://h5.meetvendor.example/privacy.html");
            }
            catch
            {

            }
        }
    }
}
