/*
 * Keeps the controllers one scene opened and drives them through UIBaseController's Create, Open,
 * Show, Hide and Close. Init must run first, because it sets the static SceneUIRoot that
 * ShowUIController and ShowDynBindingUI use as the parent of controllers they open. OpenUI is the
 * only path that adds to the list, and RemoveController takes from it. Destory closes whatever is
 * left and empties the list. Lookups by type return the first matching entry in opening order.
 */
using System;
using System.Collections.Generic;
using TsiU;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The screens of one game: finds the scene's UI root (SceneUIRoot) and opens, shows, hides and
    /// closes the controllers under it, each registered in UIManager's current opening group.
    /// </summary>
    public class UIBaseScene
    {
        /// <summary>
        /// Static, so every scene shares it and each Init overwrites it with the root its
        /// FindUIRoot returns; until Init runs it holds whatever was set before, possibly null.
        /// </summary>
        public static Transform SceneUIRoot;

        /// <summary>
        /// Holds controllers in the order OpenUI added them; GetUIController scans in this order,
        /// so the earliest-opened match wins.
        /// </summary>
        private List<UIBaseController> m_Controllers = new List<UIBaseController>();

        public void Init()
        {
            SceneUIRoot = FindUIRoot();
            OnInit();
        }

        /// <summary>
        /// Closes every controller the scene opened. The scene object stays usable afterwards.
        /// </summary>
        public void Destory()
        {
            // Walks from the end and rechecks the index because a Close call may shrink the list.
            // With two entries, if closing index 1 also drops index 0, the check skips index 0
            // instead of reading past the end.
            for (int i = m_Controllers.Count - 1; i >= 0; i--)
            {
                if (i < m_Controllers.Count && m_Controllers[i] != null)
                {
                    m_Controllers[i].Close();
                }
            }
            m_Controllers.Clear();
            OnDestory();
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnDestory()
        {
        }

        protected virtual Transform FindUIRoot()
        {
            GameObject root = GameObject.Find("UIRoot");
            // A found object that lacks a UIRoot component gets one here, so the returned root
            // carries it.
            if (root.GetComponent<UIRoot>() == null)
            {
                root.AddComponent<UIRoot>();
            }
            return root.transform;
        }

        public virtual void AppendPreloadResouceIDs(List<ResourceID> list)
        {
        }

        public virtual bool IsInGameUIScene()
        {
            return true;
        }

        public T OpenUI<T>(Transform InParent, bool InShow = true) where T : UIBaseController
        {
            T controller = UIBaseController.Create<T>(InParent);
            if (controller == null)
            {
                return null;
            }

            // Owner scene, list entry and UIManager registration are all in place before Open, so
            // the scene and the manager already know the controller while it opens.
            controller.OwnerScene = this;
            m_Controllers.Add(controller);
            TSingleton<UIManager>.instance.RegisterController(controller);

            controller.Open();
            if (InShow)
            {
                controller.Show();
            }
            else
            {
                controller.gameObject.SetActive(false);
            }
            return controller;
        }

        public T OpenUI<T>(Transform InParent, Vector3 InPosition, EUIAnchor InAnchor, bool InShow = true) where T : UIBaseController
        {
            T controller = OpenUI<T>(InParent, InShow);
            if (controller != null)
            {
                // The anchor is a screen edge midpoint or corner, measured from the parent's
                // origin and offset by InPosition. On a 1920x1080 screen TopLeft gives (-960, 540,
                // 0), and InPosition (20, -20, 0) places the controller at (-940, 520, 0).
                controller.transform.localPosition = GetAnchorPosition(InAnchor) + InPosition;
            }
            return controller;
        }

        public void CloseUI(UIBaseController InController)
        {
            if (InController != null)
            {
                InController.Close();
            }
        }

        public T GetUIController<T>() where T : UIBaseController
        {
            for (int i = 0; i < m_Controllers.Count; i++)
            {
                // The as cast also matches subclasses of T, so asking for a base type returns the
                // first derived controller opened.
                T controller = m_Controllers[i] as T;
                if (controller != null)
                {
                    return controller;
                }
            }
            return null;
        }

        public T ShowUIController<T>() where T : UIBaseController
        {
            T controller = GetUIController<T>();
            if (controller == null)
            {
                // With none open, a new controller is opened under SceneUIRoot and shown; an
                // existing one is shown again without being reopened.
                return OpenUI<T>(SceneUIRoot);
            }
            controller.Show();
            return controller;
        }

        public void HideUIController<T>() where T : UIBaseController
        {
            T controller = GetUIController<T>();
            if (controller != null)
            {
                controller.Hide();
            }
        }

        /// <summary>
        /// Shows a controller after handing it data (OnUIDynBindingData), a dialog layer and the
        /// callback its buttons answer.
        /// </summary>
        public T ShowDynBindingUI<T>(EUIDialogOverlayType InOverlayType, UIDialogCallback InCallback = null, params object[] InParams) where T : UIBaseController
        {
            T controller = GetUIController<T>();
            if (controller == null)
            {
                // Opened hidden so the overlay type, callback and data are all set before the
                // single Show below; an already-open controller is rebound the same way.
                controller = OpenUI<T>(SceneUIRoot, false);
                if (controller == null)
                {
                    return null;
                }
            }
            controller.UIDialogOverlayType = InOverlayType;
            controller.UIDialogResultCallback = InCallback;
            controller.BindData(InParams);
            controller.Show();
            return controller;
        }

        public void HideDynBindingUI<T>() where T : UIBaseController
        {
            T controller = GetUIController<T>();
            if (controller != null)
            {
                controller.Hide();
            }
        }

        internal void RemoveController(UIBaseController InController)
        {
            m_Controllers.Remove(InController);
        }

        private static Vector3 GetAnchorPosition(EUIAnchor InAnchor)
        {
            float halfWidth = Screen.width * 0.5f;
            float halfHeight = Screen.height * 0.5f;
            switch (InAnchor)
            {
                case EUIAnchor.Top: return new Vector3(0f, halfHeight, 0f);
                case EUIAnchor.Bottom: return new Vector3(0f, -halfHeight, 0f);
                case EUIAnchor.Left: return new Vector3(-halfWidth, 0f, 0f);
                case EUIAnchor.Right: return new Vector3(halfWidth, 0f, 0f);
                case EUIAnchor.TopLeft: return new Vector3(-halfWidth, halfHeight, 0f);
                case EUIAnchor.TopRight: return new Vector3(halfWidth, halfHeight, 0f);
                case EUIAnchor.BottomLeft: return new Vector3(-halfWidth, -halfHeight, 0f);
                case EUIAnchor.BottomRight: return new Vector3(halfWidth, -halfHeight, 0f);
                default: return Vector3.zero;
            }
        }
    }
}
