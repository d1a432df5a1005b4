using message;

namespace COW
{
    /// <summary>
    /// Receives the notices UIModelMessaging.GetNotices fetched for an owner.
    /// </summary>
    public interface INoticeOwner
    {
        void OnNoticeReceived(ulong ownerID, NoticeRes noticeRes);
    }
}
