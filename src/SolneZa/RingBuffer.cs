using System.Collections;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// The last Capacity values pushed, oldest first. When full, a push drops the oldest value if
    /// the buffer overwrites, else it is refused.
    /// </summary>
    public class RingBuffer<T> : IEnumerable<T>
    {
        private T[] m_Items;
        private int m_Start = 0;
        private int m_Count = 0;
        private bool m_Overwrite;

        public RingBuffer(int capacity, bool overwrite)
        {
            m_Items = new T[capacity];
            m_Overwrite = overwrite;
        }

        public int Capacity
        {
            get { return m_Items.Length; }
        }

        public bool Push(T item)
        {
            if (m_Count == m_Items.Length)
            {
                if (!m_Overwrite || m_Items.Length == 0)
                {
                    return false;
                }
                m_Items[m_Start] = item;
                m_Start = (m_Start + 1) % m_Items.Length;
                return true;
            }
            m_Items[(m_Start + m_Count) % m_Items.Length] = item;
            m_Count++;
            return true;
        }

        /// <summary>
        /// The index-th oldest value, or the default value past the end.
        /// </summary>
        public T Get(int index)
        {
            if (index < 0 || index >= m_Count)
            {
                return default(T);
            }
            return m_Items[(m_Start + index) % m_Items.Length];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Count; i++)
            {
                yield return m_Items[(m_Start + i) % m_Items.Length];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
