using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// Reuses objects: AllocObject takes a collected one (or makes one), CollectObject gives it
    /// back. An object collected twice is kept once.
    /// </summary>
    public class ObjectPool<T> where T : class, IObjectPoolCallback, new()
    {
        private Stack<T> m_Free = new Stack<T>();
        private HashSet<T> m_FreeSet = new HashSet<T>();

        public T AllocObject()
        {
            T obj;
            if (m_Free.Count > 0)
            {
                obj = m_Free.Pop();
                m_FreeSet.Remove(obj);
            }
            else
            {
                obj = new T();
            }
            obj.OnAllocated();
            return obj;
        }

        public void CollectObject(T obj)
        {
            if (obj == null || !m_FreeSet.Add(obj))
            {
                return;
            }
            obj.OnCollected();
            m_Free.Push(obj);
        }
    }
}
