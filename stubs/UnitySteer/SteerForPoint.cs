// Stand-in for UnitySteer's steering behaviours (UnitySteer.Behaviors): SteerForPoint moves its
// object towards TargetPoint at MaxSpeed each frame while enabled, facing where it goes, and reports
// OnArrival once when it comes within ArrivalRadius of the point.
using System;
using UnityEngine;

namespace UnitySteer.Behaviors
{
    public abstract class Steering : MonoBehaviour
    {
        /// <summary>Raised when the steering has brought its object where it was going.</summary>
        public event Action<Steering> OnArrival;

        protected void ReportArrival()
        {
            if (OnArrival != null)
            {
                OnArrival(this);
            }
        }
    }

    public class SteerForPoint : Steering
    {
        /// <summary>Units a second.</summary>
        public float MaxSpeed = 2f;

        public float ArrivalRadius = 0.25f;

        [SerializeField] Vector3 _targetPoint;
        [NonSerialized] bool _arrived;

        public Vector3 TargetPoint
        {
            get { return _targetPoint; }
            set
            {
                _targetPoint = value;
                _arrived = false;
            }
        }

        void Update()
        {
            if (_arrived)
            {
                return;
            }
            Vector3 offset = _targetPoint - transform.position;
            float distance = offset.magnitude;
            if (distance <= ArrivalRadius)
            {
                _arrived = true;
                ReportArrival();
                return;
            }
            Vector3 direction = offset / distance;
            float step = Math.Min(MaxSpeed * Time.deltaTime, distance);
            transform.position += direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
