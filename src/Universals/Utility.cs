using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Folders, files and visual-tree helpers shared by the whole client.
    /// </summary>
    public static class Utility
    {
        private const string AppName = "MeetingBar";

        /// <summary>
        /// The client's folder under the user's local app data (Config.ini, version.dat, caches); created on first use.
        /// </summary>
        public static string LocalDataDir
        {
            get { return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName)); }
        }

        /// <summary>
        /// The client's folder under the user's roaming app data (the 3D engine's configuration).
        /// </summary>
        public static string RoamingDataDir
        {
            get { return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName)); }
        }

        /// <summary>
        /// Pictures and camera shots handed to the 3D engine.
        /// </summary>
        public static string RoamingMediaDir
        {
            get { return CreateDir(Path.Combine(RoamingDataDir, "Media")); }
        }

        /// <summary>
        /// Downloaded images, one subfolder per FileCache.ImageType.
        /// </summary>
        public static string ImageCacheDir
        {
            get { return CreateDir(Path.Combine(LocalDataDir, "Images")); }
        }

        /// <summary>
        /// The folder of the running program, ending with a separator.
        /// </summary>
        public static string BaseDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static double ScreenWidth
        {
            get { return SystemParameters.PrimaryScreenWidth; }
        }

        public static string CreateDir(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        /// <summary>
        /// Writes content to path, replacing the file, and creates its folder when missing.
        /// </summary>
        public static void CreateFile(string path, string content)
        {
            CreateDir(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Deletes a file or a folder with its content. False when nothing was there or it could not be deleted.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else if (File.Exists(path))
                    File.Delete(path);
                else
                    return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every element of type T below obj in the visual tree, in tree order.
        /// </summary>
        public static List<T> GetChildren<T>(this DependencyObject obj) where T : DependencyObject
        {
            var children = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T t)
                {
                    children.Add(t);
                }
                children.AddRange(GetChildren<T>(child));
            }
            return children;
        }

        /// <summary>
        /// Removes the element from its visual-parent Panel; does nothing when it has no parent.
        /// </summary>
        public static void RemoveElement(FrameworkElement element)
        {
            if (VisualTreeHelper.GetParent(element) is Panel panel)
            {
                panel.Children.Remove(element);
            }
        }

        /// <summary>
        /// Starts the updater that sits beside the program; it finds the program through AppPath.dat.
        /// </summary>
        public static void StartUpdater()
        {
            string updater = BaseDir + "Updater.exe";
            if (File.Exists(updater))
            {
                Process.Start(updater);
            }
        }

        /// <summary>
        /// The current time as 100 ns ticks since the Unix epoch, the form DataRequestAdapter sends.
        /// </summary>
        public static string GetTimestamp()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks.ToString();
        }
    }
}
