using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// 动物饥饿提示
    /// </summary>
    public class AnimalHungryTipProvider : ITipInfoProvider_Common
    {
        Animal ownerAnimal;

        public AnimalHungryTipProvider(Animal animal)
        {
            ownerAnimal = animal;
        }
        
        // Provider need to implement the folowing methods
        public bool TipIsValid(ETipType tipType)
        {
            // Always valid; whether the tip shows is decided by the add and remove events sent
            // from CheckTipStatus.
            return true;
        }

        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            // Screen position from the local camera; a point behind the camera still gives a
            // value, with negative z.
            return GameFacade.GetLocalCamera().WorldToScreenPoint(ownerAnimal.Position);
        }

        // Check provider's status, we can typically do this in Update.
        // The intention of this method is to let the provider itself checks and call AddTipInfoProvider or RemoveTipInfoProvider.
        public void CheckTipStatus()
        {
            // Monsters and pets never get the hungry tip, and this return does not remove a tip
            // that is already shown.
            if (ownerAnimal.IsMonster || ownerAnimal.IsPet())
                return;

            // Sends the add or remove event on every call, so whatever handles these events has to
            // cope with repeats.
            if (ownerAnimal.IsHungry)
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_ACTIVE, ETipType.AnimalHungry, this);
            else
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_DESTROY, this);

        }
        public void Destroy()
        {
            // Call this when the animal goes away, or the tip list keeps a reference to this
            // provider.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_DESTROY, this);
        }
    }
}
