using System;
using System.Collections.Generic;
using System.IO;

namespace COW
{
    /// <summary>Ids of the game's replicated values.</summary>
    public enum GameReplicationData
    {
        AlivePlayerCount = 0,
        HomePopularValue = 1,
    }

    /// <summary>
    /// The game's replicated values (byte or int), keyed by id, with a handler per value called
    /// with the old and new value when a sync changes it. A sync is a run of records, each a
    /// uint id, a ushort payload size and the payload (the value in its own type); records of
    /// unknown ids are skipped by their size.
    /// </summary>
    public class GRIDataPool
    {
        protected class Entry
        {
            public object Value;
            public Delegate Handler;
        }

        protected Dictionary<uint, Entry> mData;

        public GRIDataPool(int capacity)
        {
            mData = new Dictionary<uint, Entry>(capacity);
        }

        public void AddData<T>(uint id, T value)
        {
            Entry e = new Entry();
            e.Value = value;
            mData[id] = e;
        }

        public T GetData<T>(uint id)
        {
            Entry e;
            if (mData.TryGetValue(id, out e) && e.Value is T)
            {
                return (T)e.Value;
            }
            return default(T);
        }

        /// <summary>
        /// The unused optional parameter keeps an (int, int) handler from also matching this
        /// overload (byte converts to int), so it goes to the (int, int) one.
        /// </summary>
        public void RegisterDataChangedHanlder(uint id, Action<byte, byte> handler, bool byteValue = true)
        {
            SetHandler(id, handler);
        }

        public void RegisterDataChangedHanlder(uint id, Action<int, int> handler)
        {
            SetHandler(id, handler);
        }

        protected void SetHandler(uint id, Delegate handler)
        {
            Entry e;
            if (mData.TryGetValue(id, out e))
            {
                e.Handler = handler;
            }
        }

        public void SyncReplicationData(BinaryReader reader)
        {
            while (reader.BaseStream.Position + 6 <= reader.BaseStream.Length)
            {
                uint id = reader.ReadUInt32();
                ushort size = reader.ReadUInt16();
                long end = reader.BaseStream.Position + size;
                Entry e;
                if (mData.TryGetValue(id, out e))
                {
                    object oldValue = e.Value;
                    if (oldValue is byte)
                    {
                        e.Value = reader.ReadByte();
                    }
                    else if (oldValue is int)
                    {
                        e.Value = reader.ReadInt32();
                    }
                    if (e.Handler != null && !Equals(oldValue, e.Value))
                    {
                        e.Handler.DynamicInvoke(oldValue, e.Value);
                    }
                }
                reader.BaseStream.Seek(end, SeekOrigin.Begin);
            }
        }
    }
}
