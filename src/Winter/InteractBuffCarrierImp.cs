/*
 * Holds a carrier's buff list and does the add, remove and lookup work for it. Adding creates and
 * starts a buff before listing it, so a non-stacking buff's start sees only the older buffs.
 */
using UnityEngine;
using System.Collections.Generic;
using COW;
using Winter;

namespace Winter
{
    public class InteractBuffCarrierImp
    {

        private IInteractBuffCarrier owner;
        public InteractBuffCarrierImp(IInteractBuffCarrier owner)
        {
            this.owner = owner;
        }

        //----------Buff将作用在两类对象上：1、产出元素，2、产出物
        //Buff不同携带者实现不有区别，所以在接口中实现
        //统一的Buff接口较为方便，对于离线数据只存储BuffID即可
        //对BoxElement和动物分别作不同的处理
        protected List<InteractBuff> mInteractBuffs = new List<InteractBuff>();

        public List<InteractBuff> GetInteractBuffList()
        {
            return mInteractBuffs;
        }

        public virtual void AddInteractBuff(uint buffID, EInteractBuffSource source, float fValueOverride)
        {
            if (mInteractBuffs == null)
            {
                mInteractBuffs = new List<InteractBuff>();
            }

            InteractBuff buff = FarmManager.instance.CreateBuff(buffID, owner, source, fValueOverride);
            buff.BuffStart();
            mInteractBuffs.Add(buff);
        }

        public virtual void RemoveInteractBuff(InteractBuff buff)
        {
            mInteractBuffs.Remove(buff);
        }

        /// <summary>
        /// Stops only the first buff matching both ID and source. The stopped buff unregisters
        /// itself through the owner, so iteration ends right after.
        /// </summary>
        public virtual void RemoveInteractBuff(ushort buffDataID, EInteractBuffSource source)
        {
            foreach (var i in mInteractBuffs)
            {
                if (i.BuffID == buffDataID && i.Source == source)
                {
                    i.BuffStop();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first buff with the given ID and source, or null.
        /// </summary>
        public virtual InteractBuff TryGetBuff(ushort buffDataID, EInteractBuffSource source)
        {
            foreach (var i in mInteractBuffs)
            {
                if (i.BuffID == buffDataID && i.Source == source)
                {
                    return i;
                }
            }
            return null;
        }
    }
}
