/*
 * Builds lists of two-digit strings for hours and minutes: hours run from the start value through
 * 24 inclusive, and minutes through 59. For example, SetHours(8) gives "08" through "24". The
 * Hours and Minutes properties rebuild the full lists on each read and, like the Set methods,
 * replace the shared static fields.
 */
using System.Collections.Generic;

namespace MeetingBar.Universals
{
    public class TimeSource
    {
        private static List<string> hours;


        private static List<string> minutes;

        public static List<string> SetHours(int start)
        {
            hours = new List<string>();
            // A start above 24 gives an empty list, and a negative start adds entries such as
            // "-01".
            for (int i = start; i <= 24; i++)
            {
                hours.Add(i.ToString("D2"));
            }
            return hours;
        }

        public static List<string> SetMinutes(int start)
        {
            minutes = new List<string>();
            for (int i = start; i < 60; i++)
            {
                minutes.Add(i.ToString("D2"));
            }

            return minutes;
        }

        internal static List<string> Hours
        {
            get
            {
                hours = new List<string>();
                for (int i = 0; i <= 24; i++)
                {
                    hours.Add(i.ToString("D2"));
                }
                return hours;
            }
        }


        internal static List<string> Minutes
        {
            get
            {
                minutes = new List<string>();
                for (int i = 0; i < 60; i++)
                {
                    minutes.Add(i.ToString("D2"));
                }

                return minutes;
            }
        }
    }
}
