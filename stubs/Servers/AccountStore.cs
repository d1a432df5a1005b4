// Stands in for the login service's account database: the accounts, their sign-in identities
// and their session tokens, held in memory for as long as the process runs.
using System;
using System.Collections.Generic;
using System.Linq;
using message;

namespace Servers
{
    public class Account
    {
        public ulong Id;
        public string Nickname;
        public uint ExternalType;
        public byte Gender;
        public byte EyeId;
        public byte SkinId;
        public byte HairId;
        public byte ClothesId;
        public ulong CreatedAt;
        public string PushToken;
        /// <summary>The level the rankings order by; a new account is level 1.</summary>
        public uint Level = 1;
        /// <summary>The accounts that asked this one to be their friend.</summary>
        public readonly HashSet<ulong> FriendRequests = new HashSet<ulong>();
        /// <summary>The notices left for this account (its boards), their seq_id counting from 1.</summary>
        public readonly List<Notice> Notices = new List<Notice>();
        /// <summary>The last seq_id given to a notice; deleted notices keep theirs.</summary>
        public uint LastNoticeSeq;
    }

    public class AccountStore
    {
        /// <summary>
        /// Account ids start above the range the game keeps for shared market matches
        /// (100000..1000000).
        /// </summary>
        private ulong m_NextId = 2000001;

        private readonly Dictionary<string, Account> m_ByIdentity = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> m_ByNickname = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> m_ByToken = new Dictionary<string, Account>();
        private readonly HashSet<string> m_BannedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public readonly object Lock = new object();

        /// <summary>The announcements GetAnnouncements answers, their seq_id counting from 1.</summary>
        public readonly List<Announcement> Announcements = new List<Announcement>();

        private static string Identity(uint externalType, string externalId)
        {
            return externalType + ":" + externalId;
        }

        public void Ban(string nickname)
        {
            m_BannedNames.Add(nickname);
        }

        public bool IsBanned(Account account)
        {
            return m_BannedNames.Contains(account.Nickname);
        }

        public Account Find(uint externalType, string externalId)
        {
            Account account;
            return m_ByIdentity.TryGetValue(Identity(externalType, externalId), out account) ? account : null;
        }

        /// <summary>
        /// Makes the account of a registration, or gives the BadRequest code that refuses it.
        /// </summary>
        public string Register(HTTP_RegisterReq req, uint externalType, string externalId, out Account account)
        {
            account = null;
            string name = req.nickname == null ? string.Empty : req.nickname.Trim();
            if (name.Length < 3 || name.All(char.IsDigit))
            {
                return "BR_ACCOUNT_INVALID_NAME";
            }
            if (m_ByNickname.ContainsKey(name))
            {
                return "BR_ACCOUNT_DUPLICATE_NICKNAME";
            }
            if (Find(externalType, externalId) != null)
            {
                return "BR_ACCOUNT_DUPLICATE";
            }
            account = new Account
            {
                Id = m_NextId++,
                Nickname = name,
                ExternalType = externalType,
                Gender = req.gender,
                EyeId = req.eye_id,
                SkinId = req.skin_id,
                HairId = req.hair_id,
                ClothesId = req.clothes_id,
                CreatedAt = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            };
            m_ByIdentity.Add(Identity(externalType, externalId), account);
            m_ByNickname.Add(name, account);
            return null;
        }

        public IEnumerable<Account> Accounts
        {
            get { return m_ByNickname.Values; }
        }

        public Account FindById(ulong id)
        {
            return m_ByNickname.Values.FirstOrDefault(a => a.Id == id);
        }

        public void AddAnnouncement(Announcement announcement)
        {
            announcement.seq_id = (uint)Announcements.Count + 1;
            Announcements.Add(announcement);
        }

        public string IssueToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            m_ByToken.Add(token, account);
            return token;
        }

        public Account AccountOfToken(string token)
        {
            Account account;
            return token != null && m_ByToken.TryGetValue(token, out account) ? account : null;
        }

        public void DropToken(string token)
        {
            m_ByToken.Remove(token);
        }
    }
}
