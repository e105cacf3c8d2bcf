namespace MeetingBar.Universals.DBQuery
{
    /// <summary>
    /// The last account that signed in on this machine and its password as LoginMain stores it (encrypted).
    /// </summary>
    public class StartUser : LocalDatabase
    {
        public StartUser()
            : base("CREATE TABLE IF NOT EXISTS StartUser (Account TEXT, Pwd TEXT)")
        {
        }

        public string Account { get; set; }

        public string Pwd { get; set; }

        /// <summary>
        /// Loads Account and Pwd from the stored row; both stay null when none is stored.
        /// </summary>
        public void GetStartUserInfo()
        {
            using (var cmd = Command("SELECT Account, Pwd FROM StartUser LIMIT 1"))
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                {
                    Account = Text(reader, 0);
                    Pwd = Text(reader, 1);
                }
            }
        }

        /// <summary>
        /// Replaces the stored account with this one.
        /// </summary>
        public void InsertUser(string account, string pwd)
        {
            Execute("DELETE FROM StartUser");
            Execute("INSERT INTO StartUser (Account, Pwd) VALUES (@p0, @p1)", account, pwd);
        }
    }
}
