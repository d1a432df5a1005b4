/*
 * Sends and fetches player notices and announcements from the game server as HTTP POST requests.
 * Login starts an announcement fetch from offset 0. Its handler passes received announcements to
 * FarmManager and records the server's max_seq_id in currentAnnouncementOffset. Sending, reading
 * and deleting notices are separate requests whose callbacks log the error code. Of these, only
 * GetNotices passes results on, and only to an optional INoticeOwner.
 */
using SolneZa;
using message;
using TsiU;

namespace COW
{
    public class UIModelMessaging : UIBaseModel
    {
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

        /// <summary>
        /// Model type 4 identifies this model; UIModelRanking returns 5.
        /// </summary>
        public override uint GetModelType()
        {
            return 4;
        }

        public override void Login(params object[] data)
        {
            base.Login();

            // load notices
            GetAnnouncements(0);
        }

        public override void Logout(params object[] data)
        {
            base.Logout(data);
        }


        public void SendNotice(ENoticeType type, ulong userId, string title, string content)
        {
            // The sender id and name come from the local player, target_id is the recipient, and
            // the enum type is cast to uint for the wire format.
            Notice notice = new Notice
            {
                type = (uint)type,
                target_id = userId,
                title = title,
                content = content,
                source_id = GameFacade.LocalPlayerUserID,
                source_name = GameFacade.CurrentLocalPlayer().NickName,
            };
            HttpManager.instance.RequestPost<HTTP_BaseRequest>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.SendNotice.ToString(), notice, delegate (HttpErrorCode errorCode, object res)
            {
                Debugger.Log("SendNotice(), errorcode = " + errorCode);
                // The success branch is empty, so the outcome of sending shows only in the log.
                if (errorCode == HttpErrorCode.Success)
                {
                }
            },
            10f);
        }


        /// <summary>
        /// Get notices by owner id(target id)
        /// </summary>
        /// <param name="userId"></param>
        public void GetNotices(ulong userId, int offset, int limit, INoticeOwner noticeOwner = null)
        {
            // offset is cast from int to uint, so a negative value wraps, e.g. -1 becomes
            // 4294967295.
            ReadNoticeReq request = new ReadNoticeReq
            {
                target_id = userId,
                offset = (uint)offset,
                limit = limit,
            };
            HttpManager.instance.RequestPost<NoticeRes>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.GetNotices.ToString(), request, delegate (HttpErrorCode errorCode, object res)
            {
                Debugger.Log("GetNotices(), errorcode = " + errorCode);
                if (errorCode == HttpErrorCode.Success)
                {
                    NoticeRes noticeRes = (NoticeRes)res;
                    Debugger.Log("GetNotices(), returns = " + noticeRes.length);
                    // The owner is called only when one was passed and the reply carries data;
                    // otherwise the result is dropped after logging. The requested userId is
                    // passed along with the reply.
                    if(noticeOwner!= null && noticeRes.data != null)
                    {
                        noticeOwner.OnNoticeReceived(userId, noticeRes);
                    }
                }
            },
            10f);
        }


        /// <summary>
        /// Delete notices(sent by user id), by seq id array.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="ids"></param>
        public void DeleteNotices(ulong userId, ENoticeType type, uint[] ids)
        {
            // The request names the target, the notice type and the sequence ids to remove; its
            // callback only logs the error code.
            RemoveNoticeReq request = new RemoveNoticeReq
            {
                target_id = userId,
                type = (uint)type,
                seq_id_list= ids,
            };
            HttpManager.instance.RequestPost<RemoveNoticeReq>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.DeleteNotices.ToString(), request, delegate (HttpErrorCode errorCode, object res)
                {
                    Debugger.Log("DeleteNotices(), errorcode = " + errorCode);
                    if (errorCode == HttpErrorCode.Success)
                    {
                    }
                },
                10f);
        }


        /// <summary>
        /// Get announcements
        /// </summary>
        /// <param name="offset"></param>
        public void GetAnnouncements(int offset, int limit = 0, string language = null)
        {
            // When no language is given, the current localization setting is converted to its
            // abbreviation and sent instead.
            if(language ==null)
            {
                var lang = LocManager.instance.GetLocLangSetting();
                language = LocLangConvert.GetAbbr(lang);
                Debugger.Log("GetAnnouncements(), language = " + language);
            }

            // Login reaches this with offset 0 and limit 0.
            ReadAnnouncementReq request = new ReadAnnouncementReq
            {
                offset = (uint)offset,
                limit = limit,
                language = language,
            };
            // The reply goes to OnGetAnnoucementsRes, which is where currentAnnouncementOffset
            // gets updated.
            HttpManager.instance.RequestPost<AnnouncementRes>(GameConfig.ServerAddr,
                message.ServiceMessageTypeHTTP.GetAnnouncements.ToString(), request, OnGetAnnoucementsRes,
            10f);
        }

        /// <summary>
        /// Received data is handed to FarmManager, and max_seq_id is stored even when data is null,
        /// so an empty reply still updates the offset. A failed request only logs and leaves
        /// currentAnnouncementOffset unchanged.
        /// </summary>
        protected void OnGetAnnoucementsRes(HttpErrorCode errorCode, object res)
        {
            if (errorCode == HttpErrorCode.Success)
            {
                AnnouncementRes announcementRes = (AnnouncementRes)res;
                if (announcementRes.data != null)
                {
                    Debugger.Log("GetAnnouncements() ok, count = " + announcementRes.data.Length 
                        +", current max id = " + announcementRes.max_seq_id);
                    // The first entry is logged only for a non-empty array, so a zero-length reply
                    // never indexes element 0.
                    if(announcementRes.data.Length> 0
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

                // Example: a successful reply with max_seq_id 37 sets currentAnnouncementOffset to
                // 37, whether or not any data came back.
                currentAnnouncementOffset = announcementRes.max_seq_id;
            }
            else
            {
                Debugger.Log("GetAnnouncements() failed, errorcode = " + errorCode);
            }
        }
        

    }
}
