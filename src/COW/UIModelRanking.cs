/*
 * Fetches rankings and account recommendations from the game server by HTTP POST and keeps the
 * latest replies in public fields. Login requests the popularity ranking for the local player with
 * offset 0 and limit 0. A successful ranking reply with data is logged and then triggers
 * GetRecommends for the local player, whose reply is stored in Recommends. A failed ranking
 * request sets RankingResPopularity to null, while a failed recommendation request leaves
 * Recommends as it was.
 */
using SolneZa;
using message;
using TsiU;

namespace COW
{
    public class UIModelRanking : UIBaseModel
    {
        /// <summary>
        /// Latest ranking(popularity) result
        /// </summary>
        public RankingRes RankingResPopularity;

        /// <summary>
        /// Latest recommendation reply, set only by a successful GetRecommends and not cleared on
        /// failure.
        /// </summary>
        public AccountInfoSliceRes Recommends;


        /// <summary>
        /// Sent whenever information is updated about notices
        /// </summary>
        public const uint PropID_NoticeListUpdate = 2;

        /// <summary>
        /// Sent whenever information is updated about announcement
        /// </summary>
        public const uint PropID_AnnouncementListUpdate = 4;

        /// <summary>
        /// Maximum loaded seq id of announcements.
        /// 
        /// By default announcements are loaded from 0, and cached in client.
        /// But since user can be online for pretty long time, we have to load new announcements after some time.
        /// If new announcements are loaded, it's stored in FarmManager.
        /// </summary>
        public uint currentAnnouncementOffset;

        public override uint GetModelType()
        {
            // Model type 5; UIModelMessaging uses 4.
            return 5;
        }

        public override void Login(params object[] data)
        {
            base.Login();

            // load popularity rankings
            GetRankings(RankingType.Popularity, GameFacade.LocalPlayerUserID, 0, 0);

        }

        public override void Logout(params object[] data)
        {
            base.Logout(data);
        }



        /// <summary>
        /// Handles the announcements response
        /// </summary>
        protected void OnGetAnnoucementsRes(HttpErrorCode errorCode, object res)
        {
            if (errorCode == HttpErrorCode.Success)
            {
                AnnouncementRes announcementRes = (AnnouncementRes)res;
                if (announcementRes.data != null)
                {
                    Debugger.Log("GetAnnouncements() ok, count = " + announcementRes.data.Length
                        + ", current max id = " + announcementRes.max_seq_id);
                    if (announcementRes.data.Length > 0
                        )
                    {
                        Debugger.Log("first announcement: " + announcementRes.data[0].seq_id
                            + ", " + announcementRes.data[0].title + ", " + announcementRes.data[0].content);
                    }

                    Winter.FarmManager.instance.AddAnnoucements(announcementRes.data);
                }
                else
                {
                    Debugger.Log("GetAnnouncements() ok, no data, current max id = " + announcementRes.max_seq_id);
                }

                currentAnnouncementOffset = announcementRes.max_seq_id;
            }
            else
            {
                Debugger.Log("GetAnnouncements() failed, errorcode = " + errorCode);
            }
        }

        public void GetRankings(RankingType rankType, ulong accountId, int offset, int limit)
        {
            // rankType, offset and limit are sent as given; Login passes 0 for both offset and
            // limit.
            RankingReq request = new RankingReq
            {
                type = rankType,
                account_id = accountId,
                offset = offset,
                limit = limit,
            };
            HttpManager.instance.RequestPost<RankingRes>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.GetRankings.ToString(), request, delegate (HttpErrorCode errorCode, object res)
                {
                    if (errorCode == HttpErrorCode.Success)
                    {
                        // Stored on every successful reply, whatever rankType was requested, and
                        // before the null check, so a reply without data still replaces the
                        // previous one.
                        RankingResPopularity = (RankingRes)res;
                        if (RankingResPopularity.data == null)
                        {
                            Debugger.Log("GetRankings() ok, but null data returned.");
                        }
                        else
                        {
                            // self_data carries the local account's own id and position, logged
                            // before the per-entry list.
                            Debugger.Log("GetRankings() returns data " + RankingResPopularity.data.Length
                            + ",self " + RankingResPopularity.self_data.account_id
                                + ", " + RankingResPopularity.self_data.position);
                            foreach (RankingData data in RankingResPopularity.data)
                            {
                                Debugger.Log("position = " + data.position + ", scores = " + data.score
                                    + ",, account = " + data.profile.account_id + ", name = " + data.profile.nickname);
                            }

                            // Recommendations are requested only after a ranking reply that has
                            // data, with popularity left at 0; a null-data or failed ranking reply
                            // skips them.
                            GetRecommends(GameFacade.LocalPlayerUserID);
                        }
                    }
                    else
                    {
                        // On failure the previous ranking is dropped, so readers of
                        // RankingResPopularity get null rather than the older reply.
                        RankingResPopularity = null;
                        Debugger.Log("GetRankings() failed, errorcode = " + errorCode);
                    }
                },
                10f);
        }


        public void GetRecommends(ulong accountId, long popularity = 0)
        {
            // popularity defaults to 0, which is what the call made from GetRankings sends.
            RecommandReq request = new RecommandReq
            {
                account_id = accountId,
                popularity = popularity,
            };
            HttpManager.instance.RequestPost<AccountInfoSliceRes>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.GetRecommends.ToString(), request, delegate (HttpErrorCode errorCode, object res)
                {

                    if (errorCode == HttpErrorCode.Success)
                    {
                        // Replaced on every success, including replies whose accounts array is
                        // null.
                        Recommends = (AccountInfoSliceRes)res;
                        if(Recommends.accounts == null)
                        {
                            Debugger.Log("GetRecommends() ok, but null data returned.");
                        }
                        else
                        {
                            Debugger.Log("GetRecommends() returns data " + Recommends.accounts.Length);
                            foreach (AccountInfo data in Recommends.accounts)
                            {
                                Debugger.Log("account = " + data.account_id  + ", name = " + data.nickname);
                            }
                        }
                    }
                    else
                    {
                        Debugger.Log("GetRecommends() failed, errorcode = " + errorCode);
                    }
                },
                10f);
        }


        

    }
}
