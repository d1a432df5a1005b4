/*
 * Each public method wraps its open call in a closure and hands it to Show. Show runs the closure
 * at once when CurrentScene finds a scene, and otherwise queues it. Update, run each frame on this
 * component's object, opens the queued dialogs in order once a scene is found. The queue is static
 * and shared by every DialogManager.
 */
using System;
using System.Collections.Generic;
using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// Opens the shared dialogs (info, confirm, timed message, or any dialog controller) on the
    /// current game's UI scene. A dialog asked for while no UI scene is up (between two games) waits
    /// and opens as soon as the next one is.
    /// </summary>
    internal class DialogManager : MonoBehaviour
    {
        /// <summary>
        /// Being static, this queue fills even before a DialogManager exists. Requests stay in the
        /// order they were made.
        /// </summary>
        private static List<Action<UIBaseScene>> s_PendingDialogs = new List<Action<UIBaseScene>>();

        public static void ShowUIDialogInfo(UIDialogCallback InCallback, string InText)
        {
            Show(scene => scene.ShowDynBindingUI<UIPopupDialogInfoController>(EUIDialogOverlayType.Normal, InCallback, InText));
        }

        public static void ShowUIDialogConfirm(UIDialogCallback InCallback, string InText)
        {
            Show(scene => scene.ShowDynBindingUI<UIPopupDialogConfirmController>(EUIDialogOverlayType.Normal, InCallback, InText));
        }

        public static void ShowUIDialog<T>(EUIDialogOverlayType InOverlayType, UIDialogCallback InCallback, params object[] InParams) where T : UIBaseController
        {
            Show(scene => scene.ShowDynBindingUI<T>(InOverlayType, InCallback, InParams));
        }

        public static void ShowTimedMessage(string InText, float InTime)
        {
            Show(scene => scene.ShowDynBindingUI<UIPopupTimedMessageController>(EUIDialogOverlayType.Topmost, null, InText, InTime));
        }

        private static UIBaseScene CurrentScene()
        {
            // All three checks must pass. A game that is current but still loading, or one with no
            // UI root, counts as no scene.
            if (GameFacade.IsLoadingLevel || GameFacade.CurrentGame == null || UIBaseScene.SceneUIRoot == null)
            {
                return null;
            }
            return GameFacade.CurrentGame.UIScene;
        }

        private static void Show(Action<UIBaseScene> InShow)
        {
            UIBaseScene scene = CurrentScene();
            if (scene == null)
            {
                s_PendingDialogs.Add(InShow);
                return;
            }
            InShow(scene);
        }

        private void Awake()
        {
            // Clearing here drops any dialog queued before this component awoke.
            s_PendingDialogs.Clear();
        }

        private void Update()
        {
            if (s_PendingDialogs.Count == 0)
            {
                return;
            }
            UIBaseScene scene = CurrentScene();
            if (scene == null)
            {
                return;
            }
            // The queue is copied and cleared before the loop, so a Show made while a dialog opens
            // cannot change the list being walked. Every queued dialog gets the same scene.
            Action<UIBaseScene>[] pending = s_PendingDialogs.ToArray();
            s_PendingDialogs.Clear();
            for (int i = 0; i < pending.Length; i++)
            {
                pending[i](scene);
            }
        }
    }
}
