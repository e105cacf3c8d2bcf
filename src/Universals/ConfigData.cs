/*
 * Reads and writes string values in an INI file under the local data directory through the Win32
 * private-profile functions, addressing each value by section and key; no state is kept between
 * calls.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MeetingBar.Universals
{
    public static class ConfigData
    {
        public static string configPath = Path.Combine(Utility.LocalDataDir, "Config.ini");

        private static int bufferSize = 2550;

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        public static string GetValue(string section, string key)
        {
            StringBuilder temp = new StringBuilder(bufferSize);
            // A missing key yields the empty default, so callers get an empty string.
            int i = GetPrivateProfileString(section, key, "", temp, bufferSize, configPath);
            // When a value is cut short to fit, the API returns nSize minus one, here 2549, so
            // that count is treated as overflow.
            if (i == bufferSize - 1)
            {
                throw new System.Exception("Buffer size too small");
            }
            return temp.ToString();
        }

        public static bool SetValue(string section, string key, string value)
        {
            return WritePrivateProfileString(section, key, value, configPath);
        }
    }
}
