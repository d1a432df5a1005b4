using System.Collections.Generic;
using UnityEngine;

namespace Winter
{
    /// <summary>What a policy runs on (an InteractStage).</summary>
    public interface IPolicyOwner
    {
    }

    /// <summary>Something that carries interact buffs (box elements, players).</summary>
    public interface IInteractBuffCarrier
    {
        List<InteractBuff> GetInteractBuffList();
        void AddInteractBuff(uint buffID, EInteractBuffSource source, float fValueOverride = 0.0f);
        void RemoveInteractBuff(InteractBuff buff);
        void RemoveInteractBuff(ushort buffDataID, EInteractBuffSource source);
        void OnBuffStarted(InteractBuff buff);
        void OnBuffStopped(InteractBuff buff);
        Transform GetTransform();
    }

    /// <summary>Something that holds an interact entity (box elements, animals).</summary>
    public interface IInteractEntityHolder
    {
        InteractEntity GetHoldingInteractEntity();
        float GetGrowSpeed();
        void OnTakeDamage(int damage);
    }

    /// <summary>Receives the attack events of its animation.</summary>
    public interface IAnimEventReceiver
    {
        void AnimEvt_AttackAffect();
        void AnimEvt_AttackDone();
    }
}
