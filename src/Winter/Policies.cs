/*
 * Client-side interaction policies that produce feedback when an interact stage runs them: a log
 * line, a pooled particle effect, an animator trigger, 2D or positional sounds, a gold UI effect
 * at the entity's screen point, and a notice that a higher level is needed. Each execute returns
 * EInteractType.None, so none of them redirects the interaction. Those that need the entity cast
 * the owner to InteractStage and do nothing for other owners. Resource IDs and the animator are
 * looked up on first use and cached on the policy instance.
 */
using UnityEngine;
using COW;
using SolneZa;

namespace Winter
{
    public class PrintLogPolicy : ClientPolicy
    {
        /// <summary>
        /// Configured text, appended to a fixed prefix in the log.
        /// </summary>
        public string param0;

        public PrintLogPolicy()
        {
            this.param0 = string.Empty;
        }
        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            BSLog.GeneralLog("PrintLogPolicy: " + this.param0);

            return EInteractType.None;
        }
    }

    public class PlayParticleEffectPolicy : ClientPolicy
    {
        public string param0;

        private ResourceID mResID = ResourceID.INVALID;

        public PlayParticleEffectPolicy() : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if(stage == null)
                return EInteractType.None;

            // The lookup by name runs until it succeeds once; after a failure, every call retries
            // and logs again.
            if(mResID == ResourceID.INVALID)
            {
                mResID = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), this.param0, true);
            }

            if(mResID == ResourceID.INVALID)
            {
                BSLog.GeneralError("[PlayParticleEffectPolicy] Failed to find resource for: " + this.param0);
                return EInteractType.None;
            }

            // The pooled object is moved to the stage owner's position before its CommonEffect
            // plays.
            GameObject obj = ResourceManager.instance.PoolGetRes(mResID, false) as GameObject;
            obj.transform.position = stage.Owner.Position;
            CommonEffect effect = obj.GetComponent<CommonEffect>();
            effect.Play();

            return EInteractType.None;
        }
    }

    public class PlayAnimPolicy : ClientPolicy
    {
        public string param0;

        private Animator mAnimator;

        public PlayAnimPolicy()
			: base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if(stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;

            // The animator is found once, from the first stage's owner, and reused on later calls.
            if(mAnimator == null)
            {
                mAnimator = entity.GetAnimator();
            }

            if(mAnimator == null)
            {
                BSLog.GeneralWarning("[PlayAnimPolicy] Failed to find an animator");
                return EInteractType.None;
            }

            // param0 is the name of the animator trigger to set.
            mAnimator.SetTrigger(this.param0);

            return EInteractType.None;
        }
    }

    public class PlaySoundPolicy : ClientPolicy
    {
        public string param0;
        public float param1;

        ResourceID resID = ResourceID.INVALID;

        public PlaySoundPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            // An empty param0 skips the lookup, and an unresolved name leaves resID invalid so no
            // sound plays.
            if(resID == ResourceID.INVALID && !string.IsNullOrEmpty(this.param0))
            {
                resID = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), this.param0, false);
            }

            if(resID != ResourceID.INVALID)
            {
                // param1 is passed through as PlayOneShot's second argument.
                AudioManager.instance.PlayOneShot(resID, this.param1);
            }

            return EInteractType.None;
        }
    }

    public class Play3DSoundPolicy : ClientPolicy
    {
        public string param0;

        ResourceID resID = ResourceID.INVALID;

        public Play3DSoundPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if(stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;

            if(resID == ResourceID.INVALID && !string.IsNullOrEmpty(this.param0))
            {
                resID = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), this.param0, false);
            }

            if(resID != ResourceID.INVALID)
            {
                // Unlike PlaySoundPolicy, this plays at the stage owner's world position.
                AudioManager.instance.Play3DShot(resID, entity.Position);
            }

            return EInteractType.None;
        }
    }

    public class Play2DGoldUIPolicy : ClientPolicy
    {
        public Play2DGoldUIPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;
            if (entity == null)
                return EInteractType.None;

            // The screen point comes from the local camera, so the UI effect appears over the
            // entity as this client sees it.
            Vector3 screenPos = GameFacade.GetLocalCamera().WorldToScreenPoint(entity.Position);

            GameFacade.CurrentGameEventDispatcher().DispatchEvent((ushort)EventID.UI_SHOW_SPAWN_2DGOLD,
                new object[] {
                    screenPos
                });

            return EInteractType.None;
        }
    }

    public class SendLowLevelMessagePolicy : ClientPolicy
    {
        public SendLowLevelMessagePolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;
            if (entity == null)
                return EInteractType.None;

            // The localized text for the key is sent as the event's only payload item.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((ushort)EventID.UI_SHOW_NOTIFY,
                new object[] {
                    LocManager.instance.DoLoc("WTXT_HIGHER_LEVEL_NEEDED")
                });

            return EInteractType.None;
        }
    }
}
