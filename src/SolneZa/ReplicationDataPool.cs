using System;
using System.Collections.Generic;
using System.IO;

namespace SolneZa
{
    /// <summary>
    /// An entity's replicated values, in numbered slots of a fixed type (byte, ushort, int, uint,
    /// float), each with an optional handler called with the old and new value when it changes. A
    /// sync payload is a run of records: the slot's index as a byte, then the value in the slot's
    /// type (little endian).
    /// </summary>
    public class ReplicationDataPool
    {
        private class Slot
        {
            public object Value;
            public Delegate Handler;
        }

        private Slot[] m_Slots;

        public ReplicationDataPool(int InCapacity)
        {
            m_Slots = new Slot[InCapacity];
        }

        public void AddData<T>(int InIndex, T InValue)
        {
            Slot slot = new Slot();
            slot.Value = InValue;
            m_Slots[InIndex] = slot;
        }

        public T GetData<T>(int InIndex)
        {
            Slot slot = GetSlot(InIndex);
            if (slot != null && slot.Value is T)
            {
                return (T)slot.Value;
            }
            return default(T);
        }

        public void SetData<T>(int InIndex, T InValue)
        {
            Slot slot = GetSlot(InIndex);
            if (slot != null)
            {
                Change(slot, InValue);
            }
        }

        public void RegisterDataChangedHanlder<T>(int InIndex, Action<T, T> InHandler)
        {
            Slot slot = GetSlot(InIndex);
            if (slot != null)
            {
                slot.Handler = InHandler;
            }
        }

        public void SyncReplicationData(BinaryReader reader)
        {
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                Slot slot = GetSlot(reader.ReadByte());
                if (slot == null)
                {
                    // The size of an unknown slot's value is unknown, so the rest cannot be read.
                    return;
                }

                object value = slot.Value;
                if (value is byte) value = reader.ReadByte();
                else if (value is ushort) value = reader.ReadUInt16();
                else if (value is int) value = reader.ReadInt32();
                else if (value is uint) value = reader.ReadUInt32();
                else if (value is float) value = reader.ReadSingle();
                else return;

                Change(slot, value);
            }
        }

        private Slot GetSlot(int InIndex)
        {
            return (InIndex >= 0 && InIndex < m_Slots.Length) ? m_Slots[InIndex] : null;
        }

        private void Change(Slot InSlot, object InValue)
        {
            object oldValue = InSlot.Value;
            InSlot.Value = InValue;
            if (InSlot.Handler != null && !Equals(oldValue, InValue))
            {
                InSlot.Handler.DynamicInvoke(oldValue, InValue);
            }
        }
    }
}
