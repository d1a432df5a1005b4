/*
 * Controls the HUD info widget for an attackable entity. On init it creates its view, fills the HP
 * bar and passes the view's damage and heal number widgets to the base class fields. It refills
 * the bar whenever the object is disabled. Updates defer to the base class and report its failure.
 */
using UnityEngine;
using SolneZa;
using DG.Tweening;

namespace COW
{
    public class HudGadgetInfoController : UIHudAttackableInfoControllerBase
    {
        private HudGadgetInfoView m_View;

        private int lastHp = -1;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDGADGETINFO;
        }


        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<HudGadgetInfoView>();

            m_View.barHP.value = 1;
            m_DamageNumber = m_View.damageNumber;
            m_HealNumber = m_View.healNumber;
        }

        void OnDisable()
        {
            // Refilling on disable means a reused HUD starts from a full bar again.
            m_View.barHP.value = 1;
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        internal override void BindEntity(AttackableEntity g)
        {
        }

        protected override bool UpdateInfo()
        {
            if (!base.UpdateInfo())
            {
                return false;
            }

            return true;
        }
    }
}
