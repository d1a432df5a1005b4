using System.IO;

namespace SolneZa
{
    /// <summary>
    /// An entity whose values the game server replicates. Its pool of replicated values
    /// (m_PRIDataPool, GetMaxRepDataCount slots, defined in OnUserDefineReplicationInfo) is made at
    /// awake. When the server binds it to a replication id it registers with the game, and from then
    /// on the records of that id update its values.
    /// </summary>
    public abstract class ReplicationEntity : Entity
    {
        public enum ReplicationType
        {
            EntityPlayer = 0,
        }

        protected ReplicationDataPool m_PRIDataPool;

        private uint m_ReplicationID = 0;
        private bool m_Registered = false;

        public uint GetReplicationID()
        {
            return m_ReplicationID;
        }

        public void OnReplicationBind(uint InReplicationID)
        {
            if (m_Registered)
            {
                UnRegisterEntity();
            }
            m_ReplicationID = InReplicationID;
            RegisterEntity();
            m_Registered = true;
        }

        /// <summary>
        /// Reads this entity's record: the payload size (ushort), then the payload.
        /// </summary>
        public void OnSyncReplicationData(BinaryReader reader)
        {
            ushort size = reader.ReadUInt16();
            byte[] payload = reader.ReadBytes(size);
            if (m_PRIDataPool != null)
            {
                m_PRIDataPool.SyncReplicationData(new BinaryReader(new MemoryStream(payload)));
            }
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            m_PRIDataPool = new ReplicationDataPool(GetMaxRepDataCount());
            OnUserDefineReplicationInfo();
        }

        protected override void OnOnDestroy()
        {
            if (m_Registered)
            {
                UnRegisterEntity();
                m_Registered = false;
            }
            base.OnOnDestroy();
        }

        protected virtual int GetMaxRepDataCount()
        {
            return 0;
        }

        protected virtual void OnUserDefineReplicationInfo()
        {
        }

        protected abstract bool IsLocalEntity();

        protected abstract void RegisterEntity();

        protected abstract void UnRegisterEntity();
    }
}
