// Stands in for the login service's social commands: the rankings (accounts by level), the
// recommended players, the announcements it holds, friend requests, whose notice the
// notification channel pushes to the account asked (TCP FriendNotification), and the notices
// (the stall's board) left for an account, read and deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using message;

namespace Servers
{
    public partial class LoginService
    {
        private int ProcessSocial(ServiceMessageTypeHTTP type, string body, string token, out object answer)
        {
            answer = null;
            Account caller = m_Store.AccountOfToken(token);
            if (caller == null)
            {
                return 401;
            }
            switch (type)
            {
                case ServiceMessageTypeHTTP.GetRankings:
                {
                    RankingReq req = JsonMapper.ToObject<RankingReq>(body);
                    List<RankingData> all = m_Store.Accounts.OrderByDescending(a => a.Level).ThenBy(a => a.Id)
                        .Select((a, i) => new RankingData { account_id = a.Id, position = (uint)i + 1, score = (int)a.Level, profile = Basic(a) })
                        .ToList();
                    IEnumerable<RankingData> page = all.Skip(req.offset);
                    answer = new RankingRes
                    {
                        self_data = all.FirstOrDefault(r => r.account_id == req.account_id),
                        data = (req.limit > 0 ? page.Take(req.limit) : page).ToArray(),
                    };
                    return 200;
                }
                case ServiceMessageTypeHTTP.GetRecommends:
                {
                    RecommandReq req = JsonMapper.ToObject<RecommandReq>(body);
                    answer = new AccountInfoSliceRes
                    {
                        accounts = m_Store.Accounts.Where(a => a.Id != req.account_id)
                            .Select(a => new AccountInfo { account_id = a.Id, nickname = a.Nickname, level = a.Level, gender = a.Gender })
                            .ToArray(),
                    };
                    return 200;
                }
                case ServiceMessageTypeHTTP.GetAnnouncements:
                {
                    ReadAnnouncementReq req = JsonMapper.ToObject<ReadAnnouncementReq>(body);
                    IEnumerable<Announcement> news = m_Store.Announcements.Where(a => a.seq_id > req.offset
                        && (string.IsNullOrEmpty(req.language) || string.IsNullOrEmpty(a.language) || a.language == req.language));
                    Announcement[] data = (req.limit > 0 ? news.Take(req.limit) : news).ToArray();
                    answer = new AnnouncementRes { data = data, max_seq_id = data.Length > 0 ? data[data.Length - 1].seq_id : req.offset };
                    return 200;
                }
                case ServiceMessageTypeHTTP.SendNotice:
                {
                    Notice notice = JsonMapper.ToObject<Notice>(body);
                    Account target = m_Store.FindById(notice.target_id);
                    if (target == null)
                    {
                        return 404;
                    }
                    notice.seq_id = ++target.LastNoticeSeq;
                    notice.create_at = (uint)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMinutes;
                    notice.source_id = caller.Id;
                    notice.source_account = Basic(caller);
                    target.Notices.Add(notice);
                    answer = new GeneralRes { result = 0 };
                    return 200;
                }
                case ServiceMessageTypeHTTP.GetNotices:
                {
                    ReadNoticeReq req = JsonMapper.ToObject<ReadNoticeReq>(body);
                    Account target = m_Store.FindById(req.target_id);
                    if (target == null)
                    {
                        return 404;
                    }
                    IEnumerable<Notice> after = target.Notices.Where(n => n.seq_id > req.offset);
                    Notice[] data = (req.limit > 0 ? after.Take(req.limit) : after).ToArray();
                    answer = new NoticeRes { length = data.Length, data = data };
                    return 200;
                }
                case ServiceMessageTypeHTTP.DeleteNotices:
                {
                    RemoveNoticeReq req = JsonMapper.ToObject<RemoveNoticeReq>(body);
                    Account target = m_Store.FindById(req.target_id);
                    if (target == null)
                    {
                        return 404;
                    }
                    uint[] listed = req.seq_id_list ?? new uint[0];
                    target.Notices.RemoveAll(n => n.type == req.type && (listed.Length == 0 || listed.Contains(n.seq_id)));
                    answer = req;
                    return 200;
                }
                default:
                {
                    TwoAccountIDsReq req = JsonMapper.ToObject<TwoAccountIDsReq>(body);
                    if (req.subject_id != caller.Id)
                    {
                        return 403;
                    }
                    Account asked = m_Store.FindById(req.object_id);
                    if (asked == null)
                    {
                        return 404;
                    }
                    asked.FriendRequests.Add(caller.Id);
                    if (Channel != null)
                    {
                        Channel.Push(asked.Id, ServiceMessageTypeTCP.FriendNotification, new FriendNotification
                        {
                            action_type = EFriendActionType.REQUEST_NTF,
                            from = Basic(caller),
                            to = Basic(asked),
                        });
                    }
                    answer = new GeneralRes { result = 0 };
                    return 200;
                }
            }
        }

        private static AccountInfoBasic Basic(Account account)
        {
            return new AccountInfoBasic { account_id = account.Id, nickname = account.Nickname, level = account.Level, gender = account.Gender, account_type = account.ExternalType };
        }
    }
}
