/*
 * Shows floating damage and heal numbers that drift up and fade out, reusing label objects instead
 * of creating new ones each hit. ShowDamageNumber picks a free label, TweenDamageNumber places it,
 * starts position and alpha tweens and records it as pending, and the tween's finish callback
 * hands it to RecycleLabel to go back on the free list. HideDamageNumbers, run on disable, forces
 * every pending label back at once and detaches the finish callbacks so none fires later.
 * Subclasses must assign m_DamageNumber and m_HealNumber before numbers can appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;

namespace COW
{
    public abstract class UIHudDamageInfoControllerBase : UIBaseController
    {
        protected UILabel m_DamageNumber;                                                   //受伤血量
        protected UILabel m_HealNumber;                                                     //恢复血量
        protected LinkedList<UILabel> m_FreeDamageLables;                                   //空闲的Damage
        protected LinkedList<UILabel> m_FreeHealLables;                                     //空闲的Heal
        /// <summary>
        /// Labels currently animating; each one appears in exactly one of the free or pending lists
        /// of its style.
        /// </summary>
        protected LinkedList<UILabel> m_PendingDamageLables;                                    //Damage的队列
        protected LinkedList<UILabel> m_PendingHealLables;                                      //heal的队列
        /// <summary>
        /// Holds tweens of both styles together, so clearing it for one style clears the other
        /// style's callbacks too.
        /// </summary>
        protected LinkedList<UITweener> m_Tweens;
        protected const float FadeDamageNumberTime = 1f;
        protected const float FadeDamageNumberY = 60f;
        /// <summary>
        /// Spread unit for the horizontal offset: the random jitter covers ±0.75 of it and the side
        /// shift adds a whole unit.
        /// </summary>
        protected const float DamageNumberFloatRangeQuarter = 10f;


        /// <summary>
        /// Counts numbers still on screen across both styles; it goes up in TweenDamageNumber and
        /// down in RecycleLabel.
        /// </summary>
        protected byte m_ShowingDamageNumberCnt;
        /// <summary>
        /// Running total of numbers ever shown; only its parity is used, and a byte wrapping from
        /// 255 to 0 still alternates.
        /// </summary>
        protected byte m_ShowedDamageNumberCnt;

        protected UIHudDamageInfoControllerBase()
        {
        }

        protected void ShowDamageNumber(EDamageNumberStyle style, int ammount)
        {
            UILabel prefab = null;
            LinkedList<UILabel> freelist = null;
            LinkedList<UILabel> pendinglist = null;
            switch (style)
            {
                case EDamageNumberStyle.Damage:
                    // A null result means this style has no prefab yet, and the number is skipped.
                    prefab = GetDamageNumberLabel(m_DamageNumber, ref m_FreeDamageLables);
                    freelist = m_FreeDamageLables;
                    if (null == m_PendingDamageLables)
                        m_PendingDamageLables = new LinkedList<UILabel>();
                    pendinglist = m_PendingDamageLables;
                    break;
                case EDamageNumberStyle.Heal:
                    prefab = GetDamageNumberLabel(m_HealNumber, ref m_FreeHealLables);
                    freelist = m_FreeHealLables;
                    if (null == m_PendingHealLables)
                        m_PendingHealLables = new LinkedList<UILabel>();
                    pendinglist = m_PendingHealLables;
                    break;
            }
            if (null != prefab)
                TweenDamageNumber(ammount, prefab, freelist, pendinglist);
        }


        /// <summary>
        /// The first call, with a null list, hands out the prefab label itself and creates the free
        /// list; an empty list clones the prefab under the same parent; otherwise the most recently
        /// freed label is reused. The list is passed by ref so the new list is stored in the
        /// caller's field.
        /// </summary>
        private UILabel GetDamageNumberLabel(UILabel prefab, ref LinkedList<UILabel> list)
        {
            UILabel label = null;
            if (null == list)
            {
                if (null != prefab)
                {
                    label = prefab;
                    list = new LinkedList<UILabel>();
                }
            }
            else if (0 == list.Count)
            {
                label = UnityEngine.GameObject.Instantiate<UILabel>(prefab, prefab.transform.parent);
            }
            else
            {
                label = list.Last.Value;
                list.RemoveLast();
            }
            return label;
        }

        private void TweenDamageNumber(int ammount, UILabel label, LinkedList<UILabel> list, LinkedList<UILabel> pendinglist)
        {
            label.text = ammount.ToString();
            GameObject go = label.gameObject;
            go.SetActive(true);
            // Example: a random value of 0.5 gives 5; if another number is still showing and three
            // were shown before, 3 % 2 is 1, so it moves left by 10 to -5.
            float x_offset = UnityEngine.Random.Range(-0.75f, 0.75f) * DamageNumberFloatRangeQuarter;
            if (m_ShowingDamageNumberCnt > 0)   //判断前面的数字是不是正在显示
            {
                bool bIsLeftOffset = m_ShowedDamageNumberCnt % 2 > 0;
                x_offset += DamageNumberFloatRangeQuarter * (bIsLeftOffset ? -1 : 1);
            }
            go.transform.localPosition = new Vector3(x_offset, 0f, 0f);
            // Alpha is reset because a reused label ends its previous fade at 0.
            label.alpha = 1f;   
            pendinglist.AddLast(label);
            m_ShowingDamageNumberCnt++;
            m_ShowedDamageNumberCnt++;
            TweenPosition.Begin(go, FadeDamageNumberTime, new Vector3(x_offset, FadeDamageNumberY, 0f));
            TweenAlpha tween = TweenAlpha.Begin(go, FadeDamageNumberTime, 0f);
            if (null == m_Tweens)
            {
                m_Tweens = new LinkedList<UITweener>();
            }
            m_Tweens.AddLast(tween);
            // The true argument makes the callback run once, so a reused label does not pick up
            // duplicate recycle handlers.
            EventDelegate.Add(tween.onFinished, () => { RecycleLabel(label, list, pendinglist, m_Tweens, tween); }, true);
        }

        private void RecycleLabel(UILabel label, LinkedList<UILabel> list, LinkedList<UILabel> pendinglist, LinkedList<UITweener> tweens, UITweener tween)
        {
            label.gameObject.SetActive(false);
            list.AddLast(label);
            // The pending and tween arguments may be null when called from HideDamageNumbers,
            // which clears those lists itself.
            m_ShowingDamageNumberCnt--;
            if (null != pendinglist)
            {
                pendinglist.Remove(label);
            }
            if (null != tweens && null != tween)
            {
                tweens.Remove(tween);
            }
        }

        protected void HideDamageNumbers(LinkedList<UILabel> list, LinkedList<UILabel> pendinglist)
        {
            if (null == pendinglist)
            {
                return;
            }
            // RecycleLabel is given null for the pending list here, so the foreach does not remove
            // from the collection it is enumerating; the list is cleared after the loop.
            foreach (UILabel label in pendinglist)
            {
                RecycleLabel(label, list, null, null, null);
            }
            pendinglist.Clear();
            // m_Tweens is only created in TweenDamageNumber, so it may still be null when a
            // pending list was created for a style whose label is unassigned.
            if (null == m_Tweens)
            {
                return;
            }
            foreach (var tween in m_Tweens)
            {
                // Without this, a tween finishing later would add its label to the free list a
                // second time and decrement the showing count twice.
                tween.onFinished.Clear();  //in case any callback that needs the criticial sections.
            }
            m_Tweens.Clear();
        }
       
        protected void HideDamageNumbers()
        {
            HideDamageNumbers(m_FreeDamageLables, m_PendingDamageLables);
            HideDamageNumbers(m_FreeHealLables, m_PendingHealLables);
        }
        
        private void OnDisable()
        {
            HideDamageNumbers();
        }
    }

}
