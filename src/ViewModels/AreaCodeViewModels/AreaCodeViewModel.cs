using MeetingBar.Universals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MeetingBar.ViewModels.AreaCodeViewModels
{
    /// <summary>
    /// The calling codes offered by the area-code picker. Each entry is a code (Key, no plus
    /// sign) and its area name (Value), taken from BasisData.AreaCodeData.
    /// </summary>
    public class AreaCodeViewModel
    {
        private static AreaCodeViewModel instance;

        public static AreaCodeViewModel Instance
        {
            get
            {
                if (instance == null) instance = new AreaCodeViewModel();
                return instance;
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> AreaCodes { get; } = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Fills AreaCodes once; the codes are local, so the callback runs at once.
        /// </summary>
        public void GetAreaCodeAsync(Action<ObservableCollection<KeyValuePair<string, string>>> codes)
        {
            if (AreaCodes.Count == 0)
            {
                foreach (var c in BasisData.AreaCodeData) AreaCodes.Add(c);
            }
            codes?.Invoke(AreaCodes);
        }

        /// <summary>
        /// The codes that start with the text (a leading "+" is ignored) or whose area name
        /// contains it; an empty text gives them all.
        /// </summary>
        public List<KeyValuePair<string, string>> SearchAreaCode(string text)
        {
            text = text ?? string.Empty;
            string code = text.TrimStart('+');
            return BasisData.AreaCodeData
                .Where(c => c.Key.StartsWith(code, StringComparison.Ordinal) || c.Value.Contains(text))
                .ToList();
        }
    }
}
