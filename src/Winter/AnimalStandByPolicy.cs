/*
 * ClientPolicy step that finds and caches the animal holding the interacting entity. It halts the
 * animal's movement only when the animal is not hosted locally.
 */
using UnityEngine;

namespace Winter
{
    // interrupt moving
    public class AnimalStandByPolicy : ClientPolicy
    {
        public float param0;
        protected Animal mAnimal;

        public AnimalStandByPolicy()
        {
            param0 = 0;
        }

        public override EInteractType execute(IPolicyOwner owner,COW.Player p,ItemBase item){
            // Cached after the first successful lookup; a holder that is not an Animal returns
            // None and is retried next call.
            if(mAnimal == null){
                InteractStage stage = owner as InteractStage;
                mAnimal = stage.Owner.EntityHolder as Animal;
                if(mAnimal == null){
                    return EInteractType.None;
                }
            }

            if(!mAnimal.IsLocalHosted){
                mAnimal.InterruptMoving();
            }

            return EInteractType.None;
        }
    }
}
