using MeetingBar.Models.MeetingModels;
using System.Collections.Generic;

namespace MeetingBar.Universals.DBQuery
{
    /// <summary>
    /// Local copy of the signed-in user's contact details, so that only contacts new to the address book are
    /// fetched from the server. Rows are kept per account (the mobile number the user signed in with).
    /// </summary>
    public class ContactInfoData : LocalDatabase
    {
        private const string Columns = "ID, NickName, RealName, Mobile, AreaCode, HeadImg, Position, CompanyGroupID, CompanyName, GroupTag";

        public ContactInfoData()
            : base("CREATE TABLE IF NOT EXISTS ContactInfo (Owner TEXT NOT NULL, ID TEXT NOT NULL, NickName TEXT, RealName TEXT, Mobile TEXT, AreaCode TEXT, HeadImg TEXT, Position TEXT, CompanyGroupID TEXT, CompanyName TEXT, GroupTag TEXT, PRIMARY KEY (Owner, ID))")
        {
        }

        private static string Owner
        {
            get { return GlobalData.Account?.mobile ?? ""; }
        }

        /// <summary>
        /// Every stored contact of the signed-in user; empty when there is none.
        /// </summary>
        public List<ContactDetail> GetContactDetails()
        {
            var list = new List<ContactDetail>();
            using (var cmd = Command("SELECT " + Columns + " FROM ContactInfo WHERE Owner = @p0", Owner))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(new ContactDetail()
                    {
                        ID = reader.IsDBNull(0) ? null : reader.GetString(0),
                        NickName = reader.IsDBNull(1) ? null : reader.GetString(1),
                        RealName = reader.IsDBNull(2) ? null : reader.GetString(2),
                        Mobile = reader.IsDBNull(3) ? null : reader.GetString(3),
                        AreaCode = reader.IsDBNull(4) ? null : reader.GetString(4),
                        HeadImg = reader.IsDBNull(5) ? null : reader.GetString(5),
                        Position = reader.IsDBNull(6) ? null : reader.GetString(6),
                        CompanyGroupID = reader.IsDBNull(7) ? null : reader.GetString(7),
                        CompanyName = reader.IsDBNull(8) ? null : reader.GetString(8),
                        GroupTag = reader.IsDBNull(9) ? null : reader.GetString(9),
                    });
                }
            }
            return list;
        }

        public void UpdateNickName(string id, string nickName, string groupTag)
        {
            Execute("UPDATE ContactInfo SET NickName = @p2, GroupTag = @p3 WHERE Owner = @p0 AND ID = @p1", Owner, id, nickName, groupTag);
        }

        public void DeleteContactInfo(string id)
        {
            Execute("DELETE FROM ContactInfo WHERE Owner = @p0 AND ID = @p1", Owner, id);
        }

        /// <summary>
        /// Stores the contact, replacing a stored one with the same ID.
        /// </summary>
        public void InsertContactInfo(ContactDetail cd)
        {
            Execute("INSERT OR REPLACE INTO ContactInfo (Owner, " + Columns + ") VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                Owner, cd.ID, cd.NickName, cd.RealName, cd.Mobile, cd.AreaCode, cd.HeadImg, cd.Position, cd.CompanyGroupID, cd.CompanyName, cd.GroupTag);
        }
    }
}
