/*
 * Builds a screen controller from a prefab, finding the prefab through a static GetResourceID
 * method looked up by reflection. Three flags track whether the controller was initialised, is
 * shown, and has been torn down. Show and Hide switch the game object on and off around the
 * overridable hooks, and Show switches it off again when OnUIShow refuses. Close and the engine's
 * own destruction both lead into one teardown, which detaches the controller from its scene and
 * from UIManager, and the destroyed flag makes that teardown run once, whichever path comes first.
 */
using System;
using System.Reflection;
using TsiU;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Drives one screen. A controller is a component on the instance of the prefab its static
    /// GetResourceID names: Create instantiates that prefab and runs OnUIInit; a scene then opens it
    /// (OnUIOpen) and shows or hides it (OnUIShow / OnUIHide, which may return false to keep or defer
    /// the change); Close, or the end of its scene, runs OnUIDestory and removes it.
    /// </summary>
    public class UIBaseController : MonoBehaviour
    {
        public EUIGroup UIGroup = EUIGroup.UIGroup_UnKnow;
        public EUIDialogOverlayType UIDialogOverlayType = EUIDialogOverlayType.Normal;
        public bool UIDialogOverlayDepthAdjusted = false;
        public UIDialogCallback UIDialogResultCallback;

        private bool m_StoredActiveState = true;
        private bool m_Shown = false;
        private bool m_Inited = false;
        private bool m_Destroyed = false;
        internal UIBaseScene OwnerScene;

        /// <summary>
        /// This is a snapshot taken only by UpdateStoredActiveState and starts as true, so it can
        /// differ from the object's current active state.
        /// </summary>
        public bool StoredActiveState
        {
            get { return m_StoredActiveState; }
        }

        /// <summary>
        /// Instantiates the prefab of T's resource id under InParent and initialises its controller.
        /// </summary>
        public static T Create<T>(Transform InParent) where T : UIBaseController
        {
            ResourceID resID = GetResourceIDOf(typeof(T));
            GameObject prefab = TSingleton<ResourceManager>.instance.GetResource(resID) as GameObject;
            if (prefab == null)
            {
                BSLog.GeneralError("[UI] No prefab for " + typeof(T).Name + ", resource id " + resID);
                return null;
            }

            // Without a parent the instance goes to the scene root, and it is renamed to the
            // prefab's name so it does not carry Unity's "(Clone)" suffix.
            GameObject go = InParent != null ? UnityEngine.Object.Instantiate(prefab, InParent) : UnityEngine.Object.Instantiate(prefab);
            go.name = prefab.name;
            T controller = go.GetComponent<T>();
            // A prefab without the component gets one added, so every instance made here has a T
            // controller.
            if (controller == null)
            {
                controller = go.AddComponent<T>();
            }
            // This is set before OnUIInit, so only controllers made through Create get OnUIDestory
            // at teardown, and one placed in a scene any other way skips it.
            controller.m_Inited = true;
            controller.OnUIInit();
            return controller;
        }

        public static ResourceID GetResourceIDOf(Type InControllerType)
        {
            // FlattenHierarchy lets a subclass use a base class's public static GetResourceID, and
            // a type with no parameterless method of that name gives INVALID.
            MethodInfo method = InControllerType.GetMethod("GetResourceID",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, Type.EmptyTypes, null);
            if (method == null)
            {
                return ResourceID.INVALID;
            }
            return (ResourceID)method.Invoke(null, null);
        }

        protected T CreateView<T>() where T : UIBaseView, new()
        {
            T view = new T();
            view.Init(this, transform);
            return view;
        }

        internal void Open()
        {
            OnUIOpen();
        }

        internal void BindData(object[] InParams)
        {
            // A null list becomes an empty array, so overrides can read InParams.Length without
            // checking for null.
            OnUIDynBindingData(InParams ?? new object[0]);
        }

        public bool Show()
        {
            // Once the screen is shown, a repeated Show only reactivates the object and does not
            // ask OnUIShow again.
            if (m_Shown)
            {
                gameObject.SetActive(true);
                return true;
            }

            // The object is activated before OnUIShow so the hook runs on a live object, and a
            // false result deactivates it again and leaves m_Shown false.
            gameObject.SetActive(true);
            m_Shown = OnUIShow();
            if (!m_Shown)
            {
                gameObject.SetActive(false);
            }
            return m_Shown;
        }

        public void Hide()
        {
            // This is cleared whatever OnUIHide returns, so after a deferred hide the next Show
            // still calls OnUIShow.
            m_Shown = false;
            if (OnUIHide())
            {
                gameObject.SetActive(false);
            }
        }

        public void Close()
        {
            if (m_Destroyed)
            {
                return;
            }
            Teardown();
            Destroy(gameObject);
        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }

        public GameObject GetViewRootObject()
        {
            return gameObject;
        }

        public void UpdateStoredActiveState()
        {
            m_StoredActiveState = gameObject.activeSelf;
        }

        protected virtual void OnUIInit()
        {
        }

        protected virtual void OnUIOpen()
        {
        }

        protected virtual void OnUIDestory()
        {
        }

        protected virtual bool OnUIShow()
        {
            return true;
        }

        protected virtual bool OnUIHide()
        {
            return true;
        }

        protected virtual void OnUIDynBindingData(params object[] InParams)
        {
        }

        private void Teardown()
        {
            // This is set first, so neither the engine's OnDestroy after Close nor a Close called
            // from inside OnUIDestory runs the teardown a second time.
            m_Destroyed = true;
            if (OwnerScene != null)
            {
                OwnerScene.RemoveController(this);
                OwnerScene = null;
            }
            TSingleton<UIManager>.instance.UnregisterController(this);
            if (m_Inited)
            {
                OnUIDestory();
            }
        }

        private void OnDestroy()
        {
            // Destroyed with its scene rather than closed.
            if (!m_Destroyed)
            {
                Teardown();
            }
        }
    }
}
