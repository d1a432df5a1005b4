/*
 * Base for scene triggers that link a locally hosted player to a virtual Activate and Deactivate
 * pair. It works in one of two modes. When TriggerByFocusingBox is true, collider enter and exit
 * are ignored, and OnStart hands mActivationButton to the nearest BoxElement up the hierarchy and
 * turns off its own collider. Otherwise, collider enter records the player as owner and either
 * registers a button trigger or activates at once, and exit reverses that. On destroy, any button
 * registration with the owner is removed.
 */
namespace COW
{
    using UnityEngine;


    public class TriggerBase : SolneZa.Entity
    {
        protected Player mOwnerPlayer;

        protected bool mActive = true;
        /// <summary>
        /// True by default, so the collider path stays off unless this is cleared.
        /// </summary>
        public bool TriggerByFocusingBox = true;

        public Player.EFireType mActivationButton = Player.EFireType.None;

        public Player Owner
        {
            get
            {
                return this.mOwnerPlayer;
            }
        }

        public void SetOwner(Player p)
        {
            this.mOwnerPlayer = p;
        }

        public bool Active
        {
            get
            {
                return this.mActive;
            }
            set
            {
                this.mActive = value;
            }
        }

        protected void OnTriggerEnter(Collider other)
        {
            if (!this.Active || TriggerByFocusingBox)
            {
                return;
            }
            SolneZa.BSLog.GeneralLog("enter trigger area");
            Player p = other.gameObject.GetComponent<Player>();
            // Remote players entering the area are ignored; only a locally hosted player becomes
            // owner.
            if ((p != null) && p.IsLocalHosted)
            {
                this.mOwnerPlayer = p;
                if (this.mActivationButton != Player.EFireType.None)
                {
                    if (mOwnerPlayer != null)
                    {
                        mOwnerPlayer.RegisterButtonTrigger(this);
                    }
                }
                else
                {
                    // GridTrigger activates without the player's CanActivateTrigger check.
                    if (this is Winter.GridTrigger)
                    {
                        this.Activate();
                    }
                    else if (p.CanActivateTrigger())
                    {
                        this.Activate();
                    }
                }
            }
        }

        protected void OnTriggerExit(Collider other)
        {
            if (!this.Active || TriggerByFocusingBox)
            {
                return;
            }
            SolneZa.BSLog.GeneralLog("leave trigger area");
            // With a button set, leaving only unregisters the trigger; Deactivate is not called in
            // that case.
            if (this.mActivationButton != Player.EFireType.None)
            {
                if (mOwnerPlayer != null)
                {
                    mOwnerPlayer.UnregisterButtonTrigger(this);
                }
            }
            else
            {
                this.Deactivate();
            }
        }

        public void UpdateBoxTriggerAction()
        {
            // Both conditions are needed: a box-focus trigger with no button does nothing here.
            if (TriggerByFocusingBox && this.mActivationButton != Player.EFireType.None)
            {
                Transform parent = this.CachedTransform;
                // The walk starts at this trigger's own transform and moves upward; the first
                // BoxElement found gets the button, and the walk stops there.
                while (parent != null)
                {
                    BoxElement b = parent.GetComponent<BoxElement>();
                    if (b != null)
                    {
                        b.SetBoxTriggerAction(this.mActivationButton);
                        Collider surroundingCollider = this.CachedTransform.GetComponent<Collider>();
                        if (surroundingCollider != null)
                        {
                            // Turning off the trigger's own collider leaves activation to the box.
                            surroundingCollider.enabled = false;
                        }
                        break;
                    }
                    else
                    {
                        parent = parent.parent;
                    }
                }
            }
        }

        protected override void OnStart()
        {
            this.UpdateBoxTriggerAction();
        }

        protected override void OnOnDestroy()
        {
            // Releases the button registration so the owner is not left holding a destroyed
            // trigger.
            if (mOwnerPlayer != null)
            {
                mOwnerPlayer.UnregisterButtonTrigger(this);
            }
            base.OnOnDestroy();
        }

        public virtual void Activate()
        {
        }

        protected virtual void Deactivate()
        {
        }
    }
}
