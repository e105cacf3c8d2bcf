using System;
using System.Linq;
using System.Windows;

namespace MeetingBar.Universals
{
    /// <summary>
    /// Swaps the UI strings between Chinese and English and keeps GlobalData.LanguageCode, which picks the
    /// server error texts, in step with the stored GlobalData.Lang ("1" Chinese, "2" English).
    /// </summary>
    public static class LanguageManagement
    {
        private const string LangDir = "pack://application:,,,/MeetingBar;component/Resources/Lang/";

        public static void SetLanguage()
        {
            if (GlobalData.Lang == "2")
                SetEnglish();
            else
                SetChinese();
        }

        public static void SetChinese()
        {
            Apply("1", "zh-CN.xaml");
        }

        public static void SetEnglish()
        {
            Apply("2", "en-US.xaml");
        }

        private static void Apply(string code, string file)
        {
            GlobalData.Lang = code;
            GlobalData.LanguageCode = code;
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            var dict = new ResourceDictionary { Source = new Uri(LangDir + file, UriKind.Absolute) };
            var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith(LangDir));
            if (old == null)
            {
                dictionaries.Add(dict);
            }
            else
            {
                dictionaries[dictionaries.IndexOf(old)] = dict;
            }
        }
    }
}
