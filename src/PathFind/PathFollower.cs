/*
 * Moves a GameObject along waypoints returned by a PathRequestManager. StartMove queues a request
 * tagged with a serial number, and OnPathFound accepts only the answer carrying the latest serial.
 * A newer StartMove or an InterruptMoving therefore discards older answers. Update then walks the
 * waypoints at mMaxSpeed units per second, keeping the object's height and turning toward each
 * point, and stops at the last one.
 */
using UnityEngine;

namespace PathFind
{
    /// <summary>
    /// Moves its GameObject along a path asked from a PathRequestManager, turning to face the way
    /// it walks. CurrentSpeed is the speed of the last frame (0 when standing).
    /// </summary>
    public class PathFollower : MonoBehaviour
    {
        protected PathRequestManager mRequestManager;
        protected Vector3[] mPath;
        protected int mTargetIndex;
        /// <summary>
        /// Incremented by each StartMove and each InterruptMoving; a path callback is used only if
        /// it carries the current value.
        /// </summary>
        protected int mRequestSerial;
        protected float mMaxSpeed = 2.0f;

        public bool IsEnabled = true;
        public bool IsMoving { get; protected set; }
        public bool HasPendingMoveRequest { get; protected set; }
        public float CurrentSpeed { get; protected set; }

        public void Init(PathRequestManager requestManager)
        {
            mRequestManager = requestManager;
        }

        public void SetMaxSpeed(float speed)
        {
            mMaxSpeed = speed;
        }

        public void StartMove(Vector3 target)
        {
            if (mRequestManager == null)
            {
                return;
            }
            // The serial is captured by the callback. For example, two StartMove calls give
            // serials 1 and 2, and the answer for 1 is then ignored.
            int serial = ++mRequestSerial;
            HasPendingMoveRequest = true;
            mRequestManager.RequestPath(transform.position, target, (path, success) => OnPathFound(serial, path, success));
        }

        public void InterruptMoving()
        {
            // A path that arrives after this is dropped.
            mRequestSerial++;
            HasPendingMoveRequest = false;
            IsMoving = false;
            mPath = null;
            CurrentSpeed = 0;
        }

        protected void OnPathFound(int serial, Vector3[] path, bool success)
        {
            if (serial != mRequestSerial)
            {
                return;
            }
            HasPendingMoveRequest = false;
            // The request manager turns a failed search into an empty array, so the success flag
            // and the length are both checked.
            if (!success || path == null || path.Length == 0)
            {
                IsMoving = false;
                CurrentSpeed = 0;
                return;
            }
            mPath = path;
            mTargetIndex = 0;
            IsMoving = true;
        }

        void Update()
        {
            if (!IsEnabled || !IsMoving || mPath == null)
            {
                return;
            }
            float step = mMaxSpeed * Time.deltaTime;
            Vector3 pos = transform.position;
            float moved = 0;
            // One frame can pass several waypoints because the leftover step carries on. For
            // example, with a step of 0.5 and the next waypoint 0.2 away, the object reaches it
            // and then moves 0.3 toward the following one.
            while (step > 0 && mTargetIndex < mPath.Length)
            {
                Vector3 target = mPath[mTargetIndex];
                // The waypoint takes the object's own height, so both movement and facing stay
                // horizontal.
                target.y = pos.y;
                Vector3 delta = target - pos;
                float dist = delta.magnitude;
                if (dist > 0.0001f)
                {
                    transform.rotation = Quaternion.LookRotation(delta / dist);
                }
                if (dist <= step)
                {
                    pos = target;
                    step -= dist;
                    moved += dist;
                    mTargetIndex++;
                }
                else
                {
                    pos += delta / dist * step;
                    moved += step;
                    step = 0;
                }
            }
            transform.position = pos;
            // This is the distance actually covered this frame divided by the frame time; for
            // example, 0.5 units over 0.25 s gives 2. A zero deltaTime moves nothing and gives 0.
            CurrentSpeed = Time.deltaTime > 0 ? moved / Time.deltaTime : 0;
            if (mTargetIndex >= mPath.Length)
            {
                IsMoving = false;
                mPath = null;
                CurrentSpeed = 0;
            }
        }
    }
}
