using System.Security.Cryptography;
using System.Text;

namespace MeetingServer
{
    public class User
    {
        public string Id = "";
        public string AreaCode = "";
        public string Mobile = "";
        /// <summary>Lower-hex md5 of the password, as the client sends it at login.</summary>
        public string Password = "";
        /// <summary>Shown as name, realName and nickName.</summary>
        public string Name = "";
        public string HeadImg = "";
        public string Position = "";
        /// <summary>Stays empty: a company comes only from a room activation, which always refuses.</summary>
        public string CompanyGroupId = "";
        public string CompanyName = "";
        /// <summary>Address book: friend id to the nickname this user gave them, in the order added.</summary>
        public List<KeyValuePair<string, string>> AddressBook = new();
        /// <summary>Content versions: change when the address book / the user's groups change.</summary>
        public int ContactVersion = 1;
        public int GroupVersion = 1;
    }

    public class Group
    {
        public string Id = "";
        public string OwnerId = "";
        public string Name = "";
        public List<string> MemberIds = new();
        /// <summary>GroupInfo.VersionNo: changes with the group's name or members.</summary>
        public int VersionNo = 1;
    }

    /// <summary>
    /// The shared in-memory data (users, tokens, SMS codes, groups). Take <see cref="Lock"/> around every read
    /// and write. Routes that need a signed-in user add <see cref="RequireToken"/> and read <see cref="Me"/>.
    /// </summary>
    public static class Store
    {
        public static readonly object Lock = new();
        public static string AppVersion = "1.0.0";

        public static readonly Dictionary<string, User> Users = new();
        /// <summary>token to user id; every login adds one, earlier tokens stay valid.</summary>
        public static readonly Dictionary<string, string> Tokens = new();
        public static readonly Dictionary<string, Group> Groups = new();
        /// <summary>(type, areaCode, mobile) to (code, expiry).</summary>
        static readonly Dictionary<(string, string, string), (string Code, DateTime Expires)> SmsCodes = new();

        static int lastId = 100000;

        /// <summary>A new id for any record. Ids are all six digits, so the client's EndsWith(id) tests find only that id.</summary>
        public static string NewId() => Interlocked.Increment(ref lastId).ToString();

        public static string Md5(string text) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        /// <summary>The area code without its "+"; an empty one means 86, the client's default.</summary>
        public static string AreaCode(string areaCode) => string.IsNullOrEmpty(areaCode) ? "86" : areaCode.TrimStart('+');

        public static User FindUser(string areaCode, string mobile)
        {
            var code = AreaCode(areaCode);
            return Users.Values.FirstOrDefault(u => u.AreaCode == code && u.Mobile == mobile);
        }

        public static User AddUser(string areaCode, string mobile, string md5Password)
        {
            var u = new User
            {
                Id = NewId(),
                AreaCode = areaCode.TrimStart('+'),
                Mobile = mobile,
                Password = md5Password.ToLowerInvariant(),
                Name = "U" + (mobile.Length > 4 ? mobile[^4..] : mobile),
            };
            Users[u.Id] = u;
            return u;
        }

        public static string IssueToken(User u)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = u.Id;
            return token;
        }

        /// <summary>The user whose token is in the "token" header, or null.</summary>
        public static User UserFromToken(HttpContext ctx)
        {
            var token = ctx.Request.Headers["token"].ToString();
            lock (Lock)
            {
                return !string.IsNullOrEmpty(token) && Tokens.TryGetValue(token, out var id) ? Users.GetValueOrDefault(id) : null;
            }
        }

        /// <summary>Answers 200004 for a missing or unknown token; otherwise the handler runs and <see cref="Me"/> gives the user.</summary>
        public static TBuilder RequireToken<TBuilder>(this TBuilder builder) where TBuilder : IEndpointConventionBuilder =>
            builder.AddEndpointFilter(async (context, next) =>
            {
                var user = UserFromToken(context.HttpContext);
                if (user == null)
                {
                    return Api.Fail("200004");
                }
                context.HttpContext.Items["user"] = user;
                return await next(context);
            });

        public static User Me(HttpContext ctx) => (User)ctx.Items["user"];

        /// <summary>A member as ContactDetail and UserDetail read it.</summary>
        public static object Detail(User u, string nickName = null) => new
        {
            id = u.Id,
            areaCode = u.AreaCode,
            mobile = u.Mobile,
            name = u.Name,
            realName = u.Name,
            nickName = nickName ?? u.Name,
            headImg = u.HeadImg,
            position = u.Position,
            companyGroupId = u.CompanyGroupId,
            companyName = u.CompanyName,
        };

        /// <summary>The login answer (UserAccount).</summary>
        public static object Account(User u, string token) => new
        {
            token,
            id = u.Id,
            name = u.Name,
            headImg = u.HeadImg,
            mobile = u.Mobile,
            areaCode = u.AreaCode,
        };

        /// <summary>Makes up a six-digit code for (type, areaCode, mobile), valid ten minutes, and prints it on the console.</summary>
        public static string SendSmsCode(string type, string areaCode, string mobile)
        {
            var code = Random.Shared.Next(100000, 1000000).ToString();
            SmsCodes[(type, areaCode.TrimStart('+'), mobile)] = (code, DateTime.UtcNow.AddMinutes(10));
            Console.WriteLine($"SMS code for +{areaCode.TrimStart('+')} {mobile} ({type}): {code}");
            return code;
        }

        /// <summary>null when the code is right (it is used up then), else the failure code: 150001 none or expired, 150002 wrong.</summary>
        public static string CheckSmsCode(string type, string areaCode, string mobile, string code)
        {
            var key = (type, AreaCode(areaCode), mobile ?? "");
            if (!SmsCodes.TryGetValue(key, out var sent) || sent.Expires < DateTime.UtcNow)
            {
                return "150001";
            }
            if (sent.Code != code)
            {
                return "150002";
            }
            SmsCodes.Remove(key);
            return null;
        }

        /// <summary>Call after a group's name or members change: its version and every member's group version move on.</summary>
        public static void GroupChanged(Group g, IEnumerable<string> formerMembers = null)
        {
            g.VersionNo++;
            foreach (var id in g.MemberIds.Append(g.OwnerId).Concat(formerMembers ?? Array.Empty<string>()).Distinct())
            {
                if (Users.TryGetValue(id, out var u))
                {
                    u.GroupVersion++;
                }
            }
        }

        /// <summary>Call after a user's name, avatar, position or mobile change: whoever lists them sees a new version.</summary>
        public static void ProfileChanged(User changed)
        {
            foreach (var u in Users.Values.Where(u => u.AddressBook.Any(e => e.Key == changed.Id)))
            {
                u.ContactVersion++;
            }
            foreach (var g in Groups.Values.Where(g => g.MemberIds.Contains(changed.Id)))
            {
                GroupChanged(g);
            }
        }
    }
}
