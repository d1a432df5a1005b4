/*
 * A timed or permanent modifier that changes one float field on its carrier, found by name. Init
 * stores the data, carrier, source and an optional override. BuffStart plays effects, offline
 * drops a same-ID buff when stacking is not allowed, and applies the value through reflection.
 * BuffStop reverses the value offline, plays the end effect, unregisters from the carrier and
 * destroys the game object. Offline, OnUpdate counts the lifetime down and stops the buff when it
 * runs out.
 */
using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    //产物buff
    public class InteractBuff : Entity
    {
        public EInteractBuffSource Source;

        //模板信息
        protected BuffData mData;

        //实际作用值，为0表示不用override
        protected float mValueOverride;

        //buff作用对象,因为buff载体都是buff创建者
        protected IInteractBuffCarrier mOwner;

        //BUFF时间信息
        private double CreationTimeS; //创建时的时间（s）
        /// <summary>
        /// Seconds left; set only when the data gives a positive lifetime.
        /// </summary>
        public double LifeTimeLeftS;  //剩余时间

        protected CommonEffect mEffect;

        private string ParamName
        {
            get
            {
                return mData.ParamName;
            }
        }

        //读取最终数值
        private float ParamValue
        {
            get
            {
                if (mValueOverride != 0)
                {
                    return mValueOverride;
                }

                return mData.ParamValue;
            }
        }

        /// <summary>
        /// A LifeTime of 0 or less leaves updates off, so the buff lasts until it is stopped.
        /// </summary>
        public void Init(BuffData data, IInteractBuffCarrier owner,
            EInteractBuffSource source, float fValueOverride = 0)
        {
            this.Source = source;
            this.mData = data;
            this.mOwner = owner;
            this.mValueOverride = fValueOverride;

            if (mData.LifeTime > 0)
            {
                LifeTimeLeftS = mData.LifeTime;

                NeedUpdate = true;
            }
        }

        public uint BuffID
        {
            get
            {
                return mData.ID;
            }
        }

        public bool CanAccumulate
        {
            get
            {
                return mData.CanAccumulate;
            }
        }

        public void BuffStart()
        {
            //生成起始特效
            if (!SaveLoadManager.instance.IsLoadingGrid && mData.BuffSpawnEffect != ResourceID.INVALID)
            {
                var preEffect = Entity.SpawnEffectPool(mData.BuffSpawnEffect, Position, null);
                if (preEffect != null)
                {
                    preEffect.Play();
                }
            }

            //生成持续特效
            if (mData.BuffEffect != ResourceID.INVALID)
            {
                mEffect = Entity.SpawnEffectPool(mData.BuffEffect, Position, CachedTransform);
                if (mEffect != null)
                {
                    mEffect.Play();
                }
            }

            //BUFF起作用
            if (!GameFacade.IsOnlineGame())
            {
                //check whether there is another same classBuff
                //some parm can not accumulate
                //drop the old buff
                if (!CanAccumulate)
                {
                    // This runs before the carrier's AddInteractBuff lists the new buff, so it
                    // cannot find itself. The break is needed because BuffStop removes the old
                    // buff from the list being enumerated.
                    foreach (var otherBuff in mOwner.GetInteractBuffList())
                    {
                        if (otherBuff.BuffID == BuffID)
                        {
                            otherBuff.BuffStop();
                            break;
                        }
                    }
                }
            }
            try
            {
                // ParamName must name a float field on the carrier's runtime type that
                // GetField(string) can reach, which means public fields only. Otherwise the
                // exception is logged and the carrier is left unchanged.
                var field = mOwner.GetType().GetField(ParamName);

                float tempValue = (float)field.GetValue(mOwner);

                // For example, a field of 10 becomes 12 with IsAdd and value 2, or 15 with
                // multiplicative value 1.5.
                float value = mData.IsAdd ? tempValue + ParamValue : tempValue * ParamValue;
                field.SetValue(mOwner, value);
                mOwner.OnBuffStarted(this);
            }
            catch (System.Exception e)
            {
                BSLog.LogException(e);
            }
        }

        public void BuffStop()
        {
            //BUFF停止
            if (!GameFacade.IsOnlineGame())
            {
                try
                {
                    var field = mOwner.GetType().GetField(ParamName);

                    float tempValue = (float)field.GetValue(mOwner);

                    // Undoes BuffStart: 12 minus 2 and 15 divided by 1.5 both return 10.
                    float value = mData.IsAdd ? tempValue - ParamValue : tempValue / ParamValue;
                    field.SetValue(mOwner, value);
                    mOwner.OnBuffStopped(this);
                }
                catch (System.Exception e)
                {
                    BSLog.LogException(e);
                }
            }

            //持续特效停止特效结束时再删除buff
            if (mEffect != null)
            {
                mEffect.Stop();
            }

            //生成逝去特效
            if (mData.BuffDieEffect != ResourceID.INVALID)
            {
                var preEffect = Entity.SpawnEffectPool(mData.BuffDieEffect, Position, null);
                if (preEffect != null)
                {
                    preEffect.Play();
                }
            }

            //向owner注销自己
            mOwner.RemoveInteractBuff(this);

            //销毁自己对象
            Object.Destroy(this.gameObject);
        }

        public override void OnUpdate(float gameTime, float deltaTime)
        {
            //if Online,drop by server not client
            if (GameFacade.IsOnlineGame())
            {
                return;
            }

            // With a LifeTime of 30, the buff stops on the first update after more than 30 seconds
            // have been subtracted.
            LifeTimeLeftS -= deltaTime;
            if (LifeTimeLeftS < 0)
            {
                //Buff Timeout!
                BuffStop();
            }
        }

        /// <summary>
        /// Resolves a unique ID by its type: fields, furniture and minerals come from the grid, and
        /// animals come from the barn cast to the interface. Pickups, unknown types and missing
        /// objects give null.
        /// </summary>
        public static IInteractBuffCarrier GetInteractBuffCarrier(ushort uniqueID)
        {
            EGlobalUniqueIDType idType = SaveLoadManager.GetGlobalUniqueIDType(uniqueID);
            switch (idType)
            {
                case EGlobalUniqueIDType.UniqueIDType_Field:
                case EGlobalUniqueIDType.UniqueIDType_Furniture:
                case EGlobalUniqueIDType.UniqueIDType_Mineral:
                    BoxElement element = MatchGridManager.instance.GetBoxElement(uniqueID);
                    if (element != null)
                        return element;
                    break;
                case EGlobalUniqueIDType.UniqueIDType_Pickup:
                    break;
                case EGlobalUniqueIDType.UniqueIDType_Animal:
                    var animal = BarnManager.instance.GetAnimal(uniqueID);
                    if (animal != null)
                        return animal as IInteractBuffCarrier;
                    break;
                default:
                    return null;
            }
            return null;
        }
    }
}
