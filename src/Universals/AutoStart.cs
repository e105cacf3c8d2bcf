using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using IWshRuntimeLibrary;
namespace MeetingBar.Universals
{
    /// <summary>
    /// Keeps exactly one Startup-folder shortcut to the running executable when enabled, and none
    /// when disabled. Shortcuts are matched by their target path, not by their name.
    /// </summary>
    public class AutoStart
    {
        // 程序快捷方式名字
        private const string ShortcutName = "MeetingBar";

        /// <summary>
        /// 设置开机自启动
        /// </summary>
        /// <param name="isAuto">是否开机自启</param>
        public static void SetAutoStart(bool isAuto = true)
        {
            if (isAuto)
            {
                List<string> filesNow = GetShortcutsFromFolder(systemStartPath, appAllPath);
                // With two or more matching shortcuts, the first one found is kept and the rest
                // are deleted, so the app is launched only once at logon.
                if (filesNow.Count >= 2)
                {
                    for (int i = 1; i < filesNow.Count; i++)
                    {
                        DeleteFile(filesNow[i]);
                    }
                }
                else if (filesNow.Count < 1)
                {
                    // A shortcut is created only when none targets this executable. A shortcut
                    // under another name with the same target counts as present.
                    CreateShortcut(systemStartPath, ShortcutName, appAllPath);
                }
            }
            else
            {
                List<string> filesNow = GetShortcutsFromFolder(systemStartPath, appAllPath);
                if (filesNow.Count > 0)
                {
                    // Disabling removes every shortcut that targets this executable, whatever its
                    // name.
                    for (int i = 0; i < filesNow.Count; i++)
                    {
                        DeleteFile(filesNow[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 获取文件夹下指定目标位置的快捷方式
        /// </summary>
        /// <param name="directory">查找的文件夹</param>
        /// <param name="targetPath">目标位置</param>
        /// <returns></returns>
        private static List<string> GetShortcutsFromFolder(string directory, string targetPath)
        {
            List<string> shortcuts = new List<string>();
            shortcuts.Clear();

            string fileTargetPath = null;
            string[] files = Directory.GetFiles(directory, "*.lnk");
            if (files == null || files.Length < 1)
            {
                return shortcuts;
            }
            for (int i = 0; i < files.Length; i++)
            {
                fileTargetPath = GetShortcutTarget(files[i]);
                // This is an exact, case-sensitive string comparison, so a stored target that
                // differs only in letter case does not match.
                if (fileTargetPath == targetPath)
                {
                    shortcuts.Add(files[i]);
                }
            }
            return shortcuts;
        }

        /// <summary>
        /// 获取快捷方式的目标位置
        /// </summary>
        /// <param name="shortcutPath">快捷方式全路径</param>
        /// <returns></returns>
        private static string GetShortcutTarget(string shortcutPath)
        {
            if (System.IO.File.Exists(shortcutPath))
            {
                WshShell shell = new WshShell();
                IWshShortcut currentShortcut = (IWshShortcut)(shell.CreateShortcut(shortcutPath));
                return currentShortcut.TargetPath;
            }
            else
            {
                return "";
            }
        }


        // 开机自启目录
        private static string systemStartPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            }
        }

        // 当前应用程序路径
        private static string appAllPath
        {
            get
            {
                // This is the full path of the running executable. If the app runs from another
                // folder, shortcuts that point at the old path no longer match.
                return Process.GetCurrentProcess().MainModule.FileName;
            }
        }

        private static void DeleteFile(string path)
        {
            FileAttributes attr = System.IO.File.GetAttributes(path);
            if (attr == FileAttributes.Directory)
                Directory.Delete(path, true);
            else
                System.IO.File.Delete(path);
        }

        private static bool CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            // Any failure ends in a false return instead of an exception.
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                shortcut.WindowStyle = 1;
                shortcut.Description = description;
                // When no icon is given, the target executable supplies the shortcut icon.
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                shortcut.Save();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
