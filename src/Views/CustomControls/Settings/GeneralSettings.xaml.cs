/*
 * The general settings page mirrors GlobalData values into its controls and writes user changes
 * back. The constructor sets the scene-hint, language and auto-start controls from their "1"/"0"
 * style strings. Loaded shows the meeting files folder. Each handler then updates one setting: a
 * folder picker saved with SetLocalFileDir, GlobalData flags, LanguageManagement for the language,
 * and the AutoStart helper for launching at startup. Logging out opens a new Login window and
 * closes the window hosting this page.
 */
using MeetingBar.Universals;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.Settings
{
    /// <summary>
    /// GeneralSettings.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralSettings : UserControl
    {
        public GeneralSettings()
        {
            InitializeComponent();
            // Runs right after InitializeComponent, while the page is still being constructed.
            ViewConfigSet();
            this.Loaded += GeneralSettings_Loaded;
        }

        private void GeneralSettings_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtFileDir.Text = GlobalData.MeetingFilesDir;
        }

        //检查配置并显示
        private void ViewConfigSet()
        {
            //判断场景提示
            if (GlobalData.SceneHint == "1")
            {
                this.cbSceneHint.IsChecked = true;
            }
            else
            {
                this.cbSceneHint.IsChecked = false;
            }

            //判断语言
            if (GlobalData.Lang == "1")
            {
                // A Lang value other than "1" or "2" leaves both radio buttons in their XAML
                // state.
                this.rbZh.IsChecked = true;
            }
            else if (GlobalData.Lang == "2")
            {
                this.rbEn.IsChecked = true;
            }

            //判断开机自启
            if (GlobalData.AutoStart == "1")
            {
                this.cbAutoStart.IsChecked = true;
            }
            else
            {
                this.cbAutoStart.IsChecked = false;
            }
        }

        //文件目录设置
        private void BtnChangeDir_Click(object sender, RoutedEventArgs e)
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();
            var result = dialog.ShowDialog();

            // Cancelling or picking a blank path leaves both the text box and the stored folder
            // unchanged.
            if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                this.txtFileDir.Text = dialog.SelectedPath;
                //保存配置
                GlobalData.SetLocalFileDir(dialog.SelectedPath);
            }
        }
        //文件目录打开
        private void BtnOpenDir_Click(object sender, RoutedEventArgs e)
        {
            // A path that does not exist does nothing, with no message.
            if (System.IO.Directory.Exists(this.txtFileDir.Text))
            {
                System.Diagnostics.Process.Start(this.txtFileDir.Text);
            }
        }

        //退出登录
        private void BtnLoginOut_Click(object sender, RoutedEventArgs e)
        {
            // The same log-out sequence that ChangePassword uses after a successful reset.
            GlobalData.AutoLogin = "0";
            var login = new Windows.Login();
            login.Show();
            FrameworkElement parent = this.Parent as FrameworkElement;//循环找位置直到找到window
            while (parent != null)
            {
                parent = parent.Parent as FrameworkElement;
                if (parent is Window)
                {
                    GlobalData.IsLoginOut = true;
                    ((Window)parent).Close();
                    break;
                }
            }
        }

        //配置设置
        private void CbSceneHint_Checked(object sender, RoutedEventArgs e)
        {
            GlobalData.SceneHint = "1";
            // SceneHintState is set to "1" in both handlers, while SceneHint carries the on/off
            // value.
            GlobalData.SceneHintState = "1";
        }
        private void CbSceneHint_Unchecked(object sender, RoutedEventArgs e)
        {
            GlobalData.SceneHint = "0";
            GlobalData.SceneHintState = "1";
        }

        //语言设置
        private void SpLang_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag selects the language: "zh" or "en". Any other tag does nothing.
            string source = (e.Source as System.Windows.Controls.RadioButton).Tag.ToString();
            if (source == "zh")
            {
                LanguageManagement.SetChinese();
            }
            else if (source == "en")
            {
                LanguageManagement.SetEnglish();

            }
        }

        //开机自启
        private void CbAutoStart_Checked(object sender, RoutedEventArgs e)
        {
            // Acts only on a real change, so a Checked event while AutoStart is already "1" does
            // not call SetAutoStart again.
            if (GlobalData.AutoStart == "0")
            {
                AutoStart.SetAutoStart(true);
                GlobalData.AutoStart = "1";
            }
        }

        private void CbAutoStart_Unchecked(object sender, RoutedEventArgs e)
        {
            if (GlobalData.AutoStart == "1")
            {
                AutoStart.SetAutoStart(false);
                GlobalData.AutoStart = "0";
            }
        }
    }
}
