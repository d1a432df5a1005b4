using System.Collections.Generic;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Sits on the root of a UI prefab and hands its views the named items beneath it: the first
    /// descendant with the asked name (nearest levels first), as the GameObject, its Transform or its
    /// component of the asked type.
    /// </summary>
    public class UIItemReference : MonoBehaviour
    {
        private Dictionary<string, Transform> m_Items = new Dictionary<string, Transform>();

        public T GetItem<T>(string InName) where T : Object
        {
            Transform item = FindItem(InName);
            if (item == null)
            {
                BSLog.GeneralWarning("[UIItemReference] " + name + " has no item " + InName);
                return null;
            }

            if (typeof(T) == typeof(GameObject))
            {
                return item.gameObject as T;
            }
            if (typeof(T) == typeof(Transform))
            {
                return item as T;
            }
            return item.GetComponent(typeof(T)) as T;
        }

        private Transform FindItem(string InName)
        {
            Transform item;
            if (m_Items.TryGetValue(InName, out item) && item != null)
            {
                return item;
            }

            Queue<Transform> open = new Queue<Transform>();
            open.Enqueue(transform);
            while (open.Count > 0)
            {
                Transform current = open.Dequeue();
                for (int i = 0; i < current.childCount; i++)
                {
                    Transform child = current.GetChild(i);
                    if (child.name == InName)
                    {
                        m_Items[InName] = child;
                        return child;
                    }
                    open.Enqueue(child);
                }
            }
            return null;
        }
    }
}
