using System;

namespace SolneZa
{
    /// <summary>
    /// A plain (non-behaviour) singleton made on first use of instance. OnInit runs once right after
    /// it is made; OnCleanup runs once when the process exits.
    /// </summary>
    public abstract class SingletonModule<T> where T : SingletonModule<T>, new()
    {
        private static T s_Instance;

        public static T instance
        {
            get
            {
                if (s_Instance == null)
                {
                    T created = new T();
                    s_Instance = created;
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => created.OnCleanup();
                    created.OnInit();
                }
                return s_Instance;
            }
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnCleanup()
        {
        }
    }
}
