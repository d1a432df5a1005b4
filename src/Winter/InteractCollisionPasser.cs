using UnityEngine;

namespace Winter
{
    /// <summary>
    /// Put on a stage's model: hands the model's collisions and triggers to the InteractStage it
    /// hangs under, and the attack events of the model's Animator to the IAnimEventReceiver
    /// (the Animal) that holds it.
    /// </summary>
    public class InteractCollisionPasser : MonoBehaviour
    {
        protected InteractStage mOwner;

        public InteractStage Owner
        {
            get
            {
                if (mOwner == null)
                {
                    mOwner = GetComponentInParent<InteractStage>();
                }
                return mOwner;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            if (Owner != null)
            {
                Owner.CollisionEnter(collision);
            }
        }

        void OnCollisionExit(Collision collision)
        {
            if (Owner != null)
            {
                Owner.CollisionExit(collision);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (Owner != null)
            {
                Owner.TriggerEnter(other);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (Owner != null)
            {
                Owner.TriggerExit(other);
            }
        }

        void AnimEvt_AttackAffect()
        {
            IAnimEventReceiver receiver = GetComponentInParent<IAnimEventReceiver>();
            if (receiver != null)
            {
                receiver.AnimEvt_AttackAffect();
            }
        }

        void AnimEvt_AttackDone()
        {
            IAnimEventReceiver receiver = GetComponentInParent<IAnimEventReceiver>();
            if (receiver != null)
            {
                receiver.AnimEvt_AttackDone();
            }
        }
    }
}
