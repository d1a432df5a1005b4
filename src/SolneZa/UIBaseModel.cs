using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// Data behind the screens, kept by UIModelManager for the whole session. A change is announced
    /// with NotifyDataChanged(property bits) to every observer whose interested bits overlap them.
    /// </summary>
    public abstract class UIBaseModel
    {
        private List<IUIModelDataChangeObserver> m_Observers = new List<IUIModelDataChangeObserver>();

        public abstract uint GetModelType();

        public virtual void Login(params object[] data)
        {
        }

        public virtual void Logout(params object[] data)
        {
        }

        public void RegisterDataChangedNotification(IUIModelDataChangeObserver InObserver)
        {
            if (InObserver != null && !m_Observers.Contains(InObserver))
            {
                m_Observers.Add(InObserver);
            }
        }

        public void UnRegisterDataChangedNotification(IUIModelDataChangeObserver InObserver)
        {
            m_Observers.Remove(InObserver);
        }

        protected void NotifyDataChanged(uint propID, params object[] param)
        {
            // A copy, so an observer may unregister while being told.
            IUIModelDataChangeObserver[] observers = m_Observers.ToArray();
            for (int i = 0; i < observers.Length; i++)
            {
                if ((observers[i].GetInterestedPropID(this) & propID) != 0)
                {
                    observers[i].OnDataChanged(this, propID, param);
                }
            }
        }

        internal void Cleanup()
        {
            OnCleanup();
            m_Observers.Clear();
        }

        protected virtual void OnCleanup()
        {
        }
    }
}
