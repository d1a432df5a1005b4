// Stand-in for TsiU's TSingleton<T>: one shared instance per type, made on first use.
using System;
using UnityEngine;

namespace TsiU
{
    public class TSingleton<T> where T : class
    {
        static T s_Instance;

        public static T instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = Create();
                    // A new boot (EngineLoop.Reset) starts from fresh singletons.
                    EngineLoop.Resetting += Forget;
                }
                return s_Instance;
            }
        }

        static void Forget()
        {
            s_Instance = null;
            EngineLoop.Resetting -= Forget;
        }

        static T Create()
        {
            // A behaviour lives on a GameObject of its own that survives scene loads.
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                GameObject go = new GameObject(typeof(T).Name);
                UnityEngine.Object.DontDestroyOnLoad(go);
                return go.AddComponent(typeof(T)) as T;
            }
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
