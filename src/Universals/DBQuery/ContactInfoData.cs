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
                        ID = Text(reader, 0),
                        NickName = Text(reader, 1),
                        RealName = Text(reader, 2),
                        Mobile = Text(reader, 3),
                        AreaCode = Text(reader, 4),
                        HeadImg = Text(reader, 5),
                        Position = Text(reader, 6),
                        CompanyGroupID = Text(reader, 7),
                        CompanyName = Text(reader, 8),
                        GroupTag = Text(reader, 9),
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
