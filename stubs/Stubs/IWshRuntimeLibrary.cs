// Stand-in for the COM library IWshRuntimeLibrary (Windows Script Host Object Model, wshom.ocx), which the
// .NET SDK cannot reference. A shortcut is kept as a small text file of "Name=Value" lines: Save() writes it,
// and CreateShortcut reads the fields back from an existing one.
using System.Collections.Generic;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName)
        {
            FullName = fullName;
            if (File.Exists(fullName))
            {
                var values = new Dictionary<string, string>();
                foreach (var line in File.ReadAllLines(fullName))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                }
                string v;
                TargetPath = values.TryGetValue("TargetPath", out v) ? v : "";
                WorkingDirectory = values.TryGetValue("WorkingDirectory", out v) ? v : "";
                Description = values.TryGetValue("Description", out v) ? v : "";
                IconLocation = values.TryGetValue("IconLocation", out v) ? v : "";
                int style;
                WindowStyle = values.TryGetValue("WindowStyle", out v) && int.TryParse(v, out style) ? style : 1;
            }
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public int WindowStyle { get; set; } = 1;
        public string Description { get; set; } = "";
        public string IconLocation { get; set; } = "";

        public void Save()
        {
            File.WriteAllLines(FullName, new[]
            {
                "TargetPath=" + TargetPath,
                "WorkingDirectory=" + WorkingDirectory,
                "WindowStyle=" + WindowStyle,
                "Description=" + Description,
                "IconLocation=" + IconLocation
            });
        }
    }
}
