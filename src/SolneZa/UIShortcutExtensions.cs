/*
 * Extension methods for UI objects: DOTween tweens of color, alpha, scale and z rotation, plus
 * setters and getters for local position, euler angles and visibility, and helpers for grids,
 * localized labels, button sprites and child lookup. Visibility throughout is the GameObject's own
 * active flag. The alpha and scale tweens activate their target before animating and, when the end
 * value is exactly 0, deactivate it from an OnComplete callback. Tween methods return their
 * Tweener for chaining or killing, and most return null for a null target.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace SolneZa
{
    public static class UIShortcutExtensions
    {
        #region Color
        /// <summary>
        /// 線性特效-目標色快速過渡
        /// </summary>
        /// <param name="target">UIWidget併入target 目標</param>
        /// <param name="InFlashColor">目標色</param>
        /// <returns>可用來停止特效</returns>
        public static Tweener DoTweenFlashColor(this UIWidget target, Color InFlashColor, int InFlashCount, float InFlashTotalDuration)
        {
            if (target == null)
            {
                return null;
            }

            // Doubling InFlashCount hands DOTween an even flash count, so the color swings to
            // InFlashColor and back InFlashCount times and the tween ends on the starting color;
            // for example, 3 flashes become 6 swings over InFlashTotalDuration.
            return DOTween.To(() => target.color, x => target.color = x, InFlashColor, InFlashTotalDuration).SetEase(Ease.OutFlash, InFlashCount * 2, 0f);
        }

        /// <summary>
        /// 線性特效-目標色緩慢過渡
        /// </summary>
        /// <param name="target">UIWidget 併入 target 目標</param>
        /// <param name="InTargetColor">目標色</param>
        /// <param name="InDuration">特效持續時間</param>
        /// <returns>可用來停止特效</returns>
        public static Tweener DoTweenColor(this UIWidget target, Color InTargetColor, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            if (target == null)
            {
                return null;
            }

            // Unlike the alpha and scale tweens, this one leaves the active flag alone, so it
            // animates an inactive widget without showing it.
            return DOTween.To(() => target.color, x => target.color = x, InTargetColor, InDuration).SetEase(InEaseMethod);
        }
        #endregion Color

        #region Alpha/Scale
        /// <summary>
        /// 線性特效-透明度緩慢過渡
        /// </summary>
        /// <param name="target">珍件併入target 目標</param>
        /// <param name="InStartAlpha">起始透明度(可不填白原始值會繼續)</param>
        /// <param name="InTargetAlpha">目標透明度</param>
        /// <param name="InDuration">持續時間</param>
        /// <param name="InEaseMethod">曲線方案</param>
        /// <returns>可用來停止特效</returns>
        public static Tweener DoTweenAlpha(this UIWidget target, float InStartAlpha, float InTargetAlpha, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            if (target == null)
            {
                return null;
            }

            // 如果有輸入起始透明度則會把目標設定為該數值, 否則會繼續原始值
            if (InStartAlpha >= 0)
            {
                target.alpha = InStartAlpha;
            }
            else
            {
                // A negative start alpha means the tween continues from the current alpha; for
                // example, -1 on a widget at 0.8 tweens from 0.8.
                InStartAlpha = target.alpha;
            }

            // Activation checks activeSelf, so a widget whose own flag is on but whose parent is
            // inactive stays unseen while the tween runs.
            if (!target.IsVisible())
            {
                target.SetVisible(true);
            }

            // 透明度特效
            Tweener EffectTweener = DOTween.To(() => target.alpha, x => target.alpha = x, InTargetAlpha, InDuration).SetEase(InEaseMethod);

            // 檢查目標值，來決定是否框架關閉
            if (InTargetAlpha == 0)
            {
                // Fading to 0 deactivates the widget and then restores the start alpha, so it is
                // ready the next time it is shown. If the start alpha was negative, the alpha held
                // before the tween is written back.
                EffectTweener.OnComplete(() =>
                {
                    // 目標為0, 把框架關閉
                    target.SetVisible(false);

                    // 動畫結束后還原起始透明度
                    target.alpha = InStartAlpha;
                });
            }

            // The hide callback exists only for a target of exactly 0; fading to any other value,
            // however small, leaves the widget active.
            return EffectTweener;
        }

        public static Tweener DoTweenScale(this MonoBehaviour target, float InStartScale, float InEndScale, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            // A negative end scale is rejected, while a negative start scale is allowed and means
            // the current localScale is kept; ResetDoTweenRotationSwaying relies on this by
            // passing -1.
            if (target == null || InEndScale < 0f)
            {// 輸入值非法
                return null;
            }

            if (target.gameObject.activeSelf == false)
            {// 為關閉時，則打開 UI Game Object
                target.gameObject.SetActive(true);
            }

            if (InStartScale >= 0f)
            {// InStartScale 合法時，設定起始縮放比例
                target.transform.localScale = Vector3.one * InStartScale;
            }

            // DOScale with a float drives every axis to InEndScale, so a non-uniform start still
            // ends uniform.
            Tweener tweenerEffect = target.transform.DOScale(InEndScale, InDuration).SetEase(InEaseMethod);
            if (InEndScale == 0f)
            {// 終止縮放比例為 0 時，目標 UI 設定為關閉
                tweenerEffect.OnComplete(() =>
                {
                    // 目標為0, 把框架關閉
                    target.gameObject.SetActive(false);
                });
            }

            return tweenerEffect;
        }

        /// <summary>
        /// Follows the same input rules, activation and end-at-0 deactivation as DoTweenScale, but
        /// only the X scale is set and tweened, and Y and Z keep their values. The Y and Z variants
        /// below follow the same pattern.
        /// </summary>
        public static Tweener DoTweenScaleX(this MonoBehaviour target, float InStartScaleX, float InEndScaleX, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            if (target == null || InEndScaleX < 0f)
            {// 輸入值非法
                return null;
            }

            if (target.gameObject.activeSelf == false)
            {// 為關閉時，則打開 UI Game Object
                target.gameObject.SetActive(true);
            }

            if (InStartScaleX >= 0f)
            {// InStartScale 合法時，設定 X 軸起始縮放比例
                Vector3 vec3StartScale = target.transform.localScale;
                vec3StartScale.x = InStartScaleX;
                target.transform.localScale = vec3StartScale;
            }

            Tweener tweenerEffect = target.transform.DOScaleX(InEndScaleX, InDuration).SetEase(InEaseMethod);
            if (InEndScaleX == 0f)
            {// 終止縮放比例為 0 時，目標 UI 設定為關閉
                tweenerEffect.OnComplete(() =>
                {
                    // 目標為0, 把框架關閉
                    target.gameObject.SetActive(false);
                });
            }

            return tweenerEffect;
        }

        public static Tweener DoTweenScaleY(this MonoBehaviour target, float InStartScaleY, float InEndScaleY, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            if (target == null || InEndScaleY < 0f)
            {// 輸入值非法
                return null;
            }

            if (target.gameObject.activeSelf == false)
            {// 為關閉時，則打開 UI Game Object
                target.gameObject.SetActive(true);
            }

            if (InStartScaleY >= 0f)
            {// InStartScale 合法時，設定 Y 軸起始縮放比例
                Vector3 vec3StartScale = target.transform.localScale;
                vec3StartScale.y = InStartScaleY;
                target.transform.localScale = vec3StartScale;
            }

            Tweener tweenerEffect = target.transform.DOScaleY(InEndScaleY, InDuration).SetEase(InEaseMethod);
            if (InEndScaleY == 0f)
            {// 終止縮放比例為 0 時，目標 UI 設定為關閉
                tweenerEffect.OnComplete(() =>
                {
                    // 目標為0, 把框架關閉
                    target.gameObject.SetActive(false);
                });
            }

            return tweenerEffect;
        }

        public static Tweener DoTweenScaleZ(this MonoBehaviour target, float InStartScaleZ, float InEndScaleZ, float InDuration, Ease InEaseMethod = Ease.OutCubic)
        {
            if (target == null || InEndScaleZ < 0f)
            {// 輸入值非法
                return null;
            }

            if (target.gameObject.activeSelf == false)
            {// 為關閉時，則打開 UI Game Object
                target.gameObject.SetActive(true);
            }

            if (InStartScaleZ >= 0f)
            {// InStartScale 合法時，設定 Z 軸起始縮放比例
                Vector3 vec3StartScale = target.transform.localScale;
                vec3StartScale.z = InStartScaleZ;
                target.transform.localScale = vec3StartScale;
            }

            Tweener tweenerEffect = target.transform.DOScaleZ(InEndScaleZ, InDuration).SetEase(InEaseMethod);
            if (InEndScaleZ == 0f)
            {// 終止縮放比例為 0 時，目標 UI 設定為關閉
                tweenerEffect.OnComplete(() =>
                {
                    // 目標為0, 把框架關閉
                    target.gameObject.SetActive(false);
                });
            }

            return tweenerEffect;
        }
        #endregion Alpha

        #region Sway
        /// <summary>
        /// Drives a phase from 0 to 2π times InShakeCount and sets the z angle to its sine times
        /// InMaxZSwayAngle, so each count is one full swing to +max, through 0 to -max and back.
        /// For example, 2 counts at 60 degrees swing between 60 and -60 twice and end at 0. The x
        /// and y angles are held at 0.
        /// </summary>
        public static Tweener DoTweenShakeLocalRotation(this MonoBehaviour target, int InShakeCount, float InShakeTotalDuration, float InMaxZSwayAngle = 60.0f)
        {
            if (target == null)
            {
                return null;
            }

            float fZRotateAngle = 0f;
            return DOTween.To(() => fZRotateAngle, x => target.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(x) * InMaxZSwayAngle), 2 * Mathf.PI * InShakeCount, InShakeTotalDuration);
        }

        public static Tweener DoTweenLocalRotation(this MonoBehaviour target, float InStartAngle, float InEndAngle, float InDuration)
        {
            if (target == null)
            {
                return null;
            }

            target.transform.localEulerAngles = new Vector3(0f, 0f, InStartAngle);
            float fZRotateAngle = InStartAngle;

            // The tween starts from InStartAngle and then moves to InEndAngle.
            return DOTween.To(() => fZRotateAngle, x => target.transform.localEulerAngles = new Vector3(0f, 0f, x), InEndAngle, InDuration);
        }

        /// <summary>
        /// Resets scale to 1 and rotation to 0, then schedules three tweens sharing InTweenId: a
        /// scale-up to InMaxScaleFactor from 0.3 to 0.6 s, two sway cycles from 0.6 to 1.8 s, and a
        /// scale back to 1 from 1.8 to 2.1 s. Only the last tween is returned, so stopping the
        /// whole effect goes through InTweenId.
        /// </summary>
        public static Tweener DoTweenRotationSwaying(this MonoBehaviour target, float InMaxScaleFactor = 1.5f, float InMaxRotationAngle = 25f, string InTweenId = "TweenSwayId")
        {
            if (target == null)
            {
                return null;
            }

            target.transform.localScale = Vector3.one;
            target.transform.localEulerAngles = Vector3.zero;
            target.transform.DOScale(InMaxScaleFactor, 0.3f).SetDelay(0.3f).SetId(InTweenId);
            target.DoTweenShakeLocalRotation(2, 1.2f, InMaxRotationAngle).SetDelay(0.6f).SetId(InTweenId);
            return target.transform.DOScale(1.0f, 0.3f).SetDelay(1.8f).SetId(InTweenId);
        }

        public static Tweener ResetDoTweenRotationSwaying(this MonoBehaviour target, string InTweenId = "ResetRotationTweenId")
        {
            if (target == null)
            {
                return null;
            }

            // A start of -1 keeps the current scale, so whatever size the sway reached returns to
            // 1 over 0.5 s; this tween carries no id and is not returned.
            target.DoTweenScale(-1.0f, 1.0f, 0.5f);
            float localEulerAngleZ = target.transform.localEulerAngles.z;
            // A null result here does not mean nothing ran, because the scale tween above has
            // already started even when z is exactly 0.
            if (localEulerAngleZ != 0)
            {
                // RotateMode.Fast takes the shortest way to 0, so an angle of 350 degrees turns 10
                // degrees forward rather than 350 back.
                return target.transform.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.Fast).SetId(InTweenId);
            }

            return null;
        }
        #endregion Sway

        #region Alpha/In/Out
        /// <summary>
        /// UI 特效-Alpha 淡出
        /// </summary>
        /// <param name="InDuration">特效時間長度</param>
        /// <returns></returns>
        public static Tweener DoTweenFadeOut(this UIWidget target, float InDuration)
        {
            // Starting from the current alpha continues the fade from where the widget is, and
            // DoTweenAlpha hides it at the end and restores that alpha. target must not be null,
            // because its alpha is read before DoTweenAlpha's null check.
            return target.DoTweenAlpha(target.alpha, 0.0f, InDuration);
        }

        /// <summary>
        /// UI 特效-Alpha 淡入
        /// </summary>
        /// <param name="InDuration">特效時間長度</param>
        /// <returns></returns>
        public static Tweener DoTweenFadeIn(this UIWidget target, float InDuration, float InTargetAlpha = 1.0f)
        {
            // Always starts from alpha 0 whatever the current value, and DoTweenAlpha activates a
            // hidden widget before the tween.
            return target.DoTweenAlpha(0.0f, InTargetAlpha, InDuration);
        }
        #endregion

        #region 數值設定
        /// <summary>
        /// localPosition returns a Vector3 by value, so its x cannot be set in place; the copy is
        /// changed and assigned back. This version extends UISprite, while the Y and Z versions
        /// extend UIWidget.
        /// </summary>
        public static void SetLocalPosX(this UISprite target, float InX)
        {
            // 去曾取得 UI 物件的位置資訊快取
            Vector3 vec3RefPos = target.transform.localPosition;

            // 更新 UI 物件的位置
            vec3RefPos.x = InX;

            // 寫回 UI 物件的位置資料
            target.transform.localPosition = vec3RefPos;
        }

        public static void SetLocalPosY(this UIWidget target, float InY)
        {
            // 取得 UI 物件的位置資訊快取
            Vector3 vec3RefPos = target.transform.localPosition;

            // 更新 UI 物件的位置
            vec3RefPos.y = InY;

            // 寫回 UI 物件的位置資料
            target.transform.localPosition = vec3RefPos;
        }

        /// <summary>
        /// The three overloads behave the same, and C# picks the most specific one for the
        /// argument's type.
        /// </summary>
        public static void SetVisible(this UIWidget target, bool InVisible)
        {
            target.gameObject.SetActive(InVisible);
        }

        public static void SetVisible(this UIWidgetContainer target, bool InVisible)
        {
            target.gameObject.SetActive(InVisible);
        }

        public static void SetVisible(this Component target, bool InVisible)
        {
            target.gameObject.SetActive(InVisible);
        }
        #endregion

        #region 數值取得
        /// <summary>
        /// Reads activeSelf rather than activeInHierarchy, so a widget under an inactive parent
        /// still reports true; DoTweenAlpha uses this to decide whether to activate.
        /// </summary>
        public static bool IsVisible(this UIWidget target)
        {
            return target.gameObject.activeSelf;
        }
        public static bool IsVisible(this UIWidgetContainer target)
        {
            return target.gameObject.activeSelf;
        }
        public static bool IsVisible(this Component target)
        {
            return target.gameObject.activeSelf;
        }
        #endregion

        #region LocalEulerAngle
        public static void SetLocalEulerAngleX(this Component target, float InX)
        {
            Vector3 vec3RefEulerAngle = target.transform.localEulerAngles;
            vec3RefEulerAngle.x = InX;
            target.transform.localEulerAngles = vec3RefEulerAngle;
        }

        public static void SetLocalEulerAngleY(this Component target, float InY)
        {
            Vector3 vec3RefEulerAngle = target.transform.localEulerAngles;
            vec3RefEulerAngle.y = InY;
            target.transform.localEulerAngles = vec3RefEulerAngle;
        }

        public static void SetLocalEulerAngleZ(this Component target, float InZ)
        {
            Vector3 vec3RefEulerAngle = target.transform.localEulerAngles;
            vec3RefEulerAngle.z = InZ;
            target.transform.localEulerAngles = vec3RefEulerAngle;
        }
        #endregion

        public static void SetLocalPosZ(this UIWidget target, float InZ)
        {
            // 去曾取得 UI 物件的位置資訊快取
            Vector3 vec3RefPos = target.transform.localPosition;

            // 更新 UI 物件的位置
            vec3RefPos.z = InZ;

            // 寫回 UI 物件的位置資料
            target.transform.localPosition = vec3RefPos;
        }

        /// <summary>
        /// animateSmoothly is switched off around Reposition so the children reach their final
        /// places at once, and the second ResetPosition then works from those places. The grid's
        /// own setting is restored afterwards, and a missing argument makes the call a no-op.
        /// </summary>
        public static void RepositionGrid(this UIScrollView InScollView, UIGrid InGrid)
        {
            // 列表重新頂到最上方
            if (!InScollView || !InGrid)
            {
                return;
            }
            InScollView.ResetPosition();

            // 暫存原本的 animateSmoothly 設定，然後模立即調整 UIGrid
            bool bTemp = InGrid.animateSmoothly;
            InGrid.animateSmoothly = false;
            InGrid.Reposition();
            InGrid.animateSmoothly = bTemp;

            // 重新固定列表位置
            InScollView.ResetPosition();
        }

        /// <summary>
        /// InTextLocID is used as a string id when the label has a LocComponent and is shown as
        /// literal text when it has none. InLabel must not be null.
        /// </summary>
        public static void SetLocLable(this UILabel InLabel, string InTextLocID)
        {
            LocComponent refLocComp = InLabel.gameObject.GetComponent<LocComponent>();
            if (refLocComp)
            {// 語系更換功能擬制時，重取 LabelID 並且轉換語系字串
                refLocComp.StringID = InTextLocID;
                refLocComp.Process();
            }
            else
            {// 若無語系功能，直接更換顯示文字
                InLabel.text = InTextLocID;
            }
        }

        /// <summary>
        /// Both the drawn sprite and the button's normalSprite are set; when the button's object
        /// has no UISprite, only normalSprite changes.
        /// </summary>
        public static void SetButtonSpriteName(this UIButton InButton, string InSpriteName)
        {
            if (!InButton)
            {
                return;
            }

            UISprite refSprite = InButton.GetComponent<UISprite>();
            if (refSprite)
            {
                refSprite.spriteName = InSpriteName;
            }
            InButton.normalSprite = InSpriteName;
        }

        /// <summary>
        /// Transform.Find checks direct children by name, or follows a path with '/', rather than
        /// searching the whole subtree. It returns null for a null transform, a null or empty name,
        /// a missing child, or a child without a T.
        /// </summary>
        public static T FindUIWidgetInChildren<T>(this Transform InTransform, string InChildName) where T : UIWidget
        {// 從這個節點找 子節點
            if (!InTransform || InChildName == null || InChildName == string.Empty)
            {
                return null;
            }

            Transform refChildTransform = InTransform.Find(InChildName);
            return refChildTransform ? refChildTransform.GetComponent<T>() : null;
        }
    }
}
