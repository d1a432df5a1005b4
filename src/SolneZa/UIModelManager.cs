/*
 * Models live in one dictionary keyed by their type. GetModel fills it on demand, and the login,
 * logout and cleanup calls reach only the models created so far.
 */
using System;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// Keeps one model of each type, made on first GetModel, and tells all of them when the user
    /// logs in or out.
    /// </summary>
    public class UIModelManager : SingletonModule<UIModelManager>
    {
        private Dictionary<Type, UIBaseModel> m_Models = new Dictionary<Type, UIBaseModel>();

        public T GetModel<T>() where T : UIBaseModel, new()
        {
            UIBaseModel model;
            if (!m_Models.TryGetValue(typeof(T), out model))
            {
                model = new T();
                m_Models.Add(typeof(T), model);
            }
            return (T)model;
        }

        public void UserLogin(params object[] data)
        {
            // The values are copied first, so a model's Login may call GetModel and add a model
            // without breaking the loop; a model added that way is not told of this login.
            foreach (UIBaseModel model in new List<UIBaseModel>(m_Models.Values))
            {
                model.Login(data);
            }
        }

        public void UserLogout(params object[] data)
        {
            foreach (UIBaseModel model in new List<UIBaseModel>(m_Models.Values))
            {
                model.Logout(data);
            }
        }

        protected override void OnCleanup()
        {
            foreach (UIBaseModel model in m_Models.Values)
            {
                model.Cleanup();
            }
            m_Models.Clear();
        }
    }
}
