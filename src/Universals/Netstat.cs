using System.Net.NetworkInformation;

namespace MeetingBar.Universals
{
    public static class Netstat
    {
        /// <summary>
        /// True when some network interface is up.
        /// </summary>
        public static bool NetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
